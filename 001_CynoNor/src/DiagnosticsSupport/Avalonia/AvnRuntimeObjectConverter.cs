/*
 * Adapts the general runtime object converter to Avalonia types. For certain property types it
 * builds editor metadata: choice lists, a multi-choice flag and an image-preview flag. It turns
 * Avalonia values into protocol variants with readable previews, and it turns edited variants back
 * into Classes and transparency-level lists. Each of the three overrides hands any type it does
 * not handle to the base converter. Where a choice list wraps objects, those objects are kept on
 * the returned state as GcHandle next to their variants.
 */
using System.Globalization;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml.Converters;
using Avalonia.Media;
using Avalonia.Styling;

using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsSupport.Services;

namespace CynoNor.DiagnosticsSupport.Avalonia;

internal sealed class AvnRuntimeObjectConverter : RuntimeObjectConverter
{
    public AvnRuntimeObjectConverter(VariantConverter variantConverter) : base(variantConverter)
    {
    }


    /// <summary>
    /// Most cases match the exact property type. Only the image preview uses IsAssignableFrom, so
    /// any IImage or Geometry subtype is marked previewable even when no other case applies.
    /// </summary>
    protected override PropertyInfoRuntimeState GetEditorInfoCore(Type propertyType)
    {
        IReadOnlyCollection<ObjectValueVariant>? choices = null;
        object? choicesEnum = null;

        var previewableImage = typeof(IImage).IsAssignableFrom(propertyType) || typeof(Geometry).IsAssignableFrom(propertyType);
        var isMultiChoice = false;
        var exclusiveValues = true;

        // this is generally handled specially as we need to split values into separate categories
        if (propertyType == typeof(Classes))
        {
            return new PropertyInfoRuntimeState(propertyType)
            {
                EditorInfo = new PropertyEditorInfo { IsMultiChoice = true }
            };
        }

        // these are just enums
        if (propertyType == typeof(SizeToContent))
        {
            var enums = Enum.GetValues<SizeToContent>();
            // Each enum member is sent as its Int64 value with the member name as display text, so
            // the editor shows names but the value carried is numeric.
            choices = enums.Select(s => VariantConverter.AsVariant(Convert.ToInt64(s, CultureInfo.InvariantCulture)) with { DisplayPreview = s.ToString() }).ToArray();
        }
        else if (propertyType == typeof(Cursor))
        {
            // Cursor type has some helpful constants we need to fill the editor
            var values = Enum.GetValues<StandardCursorType>().Select(c => c == StandardCursorType.Arrow ? Cursor.Default : new Cursor(c)).ToArray();
            // Each cursor becomes an object reference labelled by its ToString(). Arrow reuses
            // Cursor.Default, the same object AsRuntimeVariant reports for a null cursor, so an
            // unset cursor matches that choice.
            choices = values.Select(c => VariantConverter.AsVariant(ClrRegistry.AsObjectReference(c, c.ToString()))).ToArray();
            choicesEnum = values;
        }
        else if (propertyType == typeof(TextTrimming))
        {
            (choices, choicesEnum) = GetChoicesFromClassEnum<TextTrimming>();
        }
        else if (propertyType == typeof(TextDecorationCollection))
        {
            (choices, choicesEnum) = GetChoicesFromClassEnum<TextDecorationCollection>(typeof(TextDecorations));
        }
        else if (propertyType == typeof(ThemeVariant))
        {
            var enums = new[] { ThemeVariant.Default, ThemeVariant.Dark, ThemeVariant.Light };
            choices = enums.Select(t => VariantConverter.AsVariant(ClrRegistry.AsObjectReference(t, t.ToString()))).ToArray();
            choicesEnum = enums;
        }
        else if (propertyType == typeof(IReadOnlyList<WindowTransparencyLevel>))
        {
            // Levels are offered as plain strings with None left out. AsObjectValue maps these
            // strings back and turns anything unrecognised into None.
            choices = GetValuesFromClassEnum<WindowTransparencyLevel>(typeof(WindowTransparencyLevel)).Where(l => l.Value != WindowTransparencyLevel.None).Select(t => (ObjectValueVariant)VariantConverter.AsVariant(t.Value.ToString())).ToArray();
            isMultiChoice = true;
        }
        else if (propertyType == typeof(FontFamily))
        {
            var enums = FontManager.Current.SystemFonts.ToArray();
            choices = enums.Select(c => VariantConverter.AsVariant(ClrRegistry.AsObjectReference(c, c.ToString()))).ToArray();
            choicesEnum = enums;

            // Fonts are the only case here that sets ExclusiveValues to false.
            exclusiveValues = false;
        }

        // Any matched case with choices also carries the preview flag, so the image check below
        // applies only when no choice list was built.
        if (choices != null)
        {
            return new PropertyInfoRuntimeState(propertyType)
            {
                EditorInfo = new PropertyEditorInfo { Choices = choices, IsMultiChoice = isMultiChoice, ExclusiveValues = exclusiveValues, IsPreviewableImage = previewableImage },
                GcHandle = choicesEnum
            };
        }

        if (previewableImage)
        {
            return new PropertyInfoRuntimeState(propertyType)
            {
                EditorInfo = new PropertyEditorInfo { IsPreviewableImage = previewableImage }
            };
        }

        return base.GetEditorInfoCore(propertyType);
    }

    public override ValueVariant AsRuntimeVariant(object? value, Type propertyType)
    {
        if (value is Classes classes)
        {
            // Names starting with ':' (pseudo-classes) are dropped. For example, {"button",
            // ":pointerover"} is sent as just "button".
            return VariantConverter.AsVariant(classes.Where(c => !c.StartsWith(":")), null);
        }

        if (value is ThemeVariant or StyleBase or Cursor or FontFamily)
        {
            // The base conversion is kept, but if it yields an object variant, its preview text is
            // replaced. Styles show their full selector path and the other types show their
            // ToString().
            return base.AsRuntimeVariant(value, propertyType) switch
            {
                ObjectValueVariant variant => variant with { DisplayPreview = value is StyleBase style ? GetFullSelector(style) : value.ToString() },
                var next => next,
            };
        }

        if (value is WindowTransparencyLevel level)
        {
            return VariantConverter.AsVariant(level.ToString());
        }

        if (value is IReadOnlyList<WindowTransparencyLevel> levels)
        {
            return VariantConverter.AsVariant(levels.Select(t => t.ToString()));
        }

        // A null cursor or theme variant is reported as the Default instance, so the editor shows
        // the same Default entry that its choice list contains.
        if (value is null && propertyType == typeof(Cursor))
        {
            return VariantConverter.AsVariant(ClrRegistry.AsObjectReference(Cursor.Default, "Default"));
        }

        if (value is null && propertyType == typeof(ThemeVariant))
        {
            return VariantConverter.AsVariant(ClrRegistry.AsObjectReference(ThemeVariant.Default, "Default"));
        }

        // Property values are labelled Owner.Name even when not attached, for example
        // Button.Content. AsPropertyReference uses the bare name for such properties.
        if (value is AvaloniaProperty ap)
        {
            return VariantConverter.AsVariant(ClrRegistry.AsObjectReference(ap, $"{ap.OwnerType.Name}.{ap.Name}"));
        }

        return base.AsRuntimeVariant(value, propertyType);
    }

    public override object? AsObjectValue(ValueVariant value, Type propertyType)
    {
        switch (propertyType)
        {
            case var t when t == typeof(Classes):
                // The cast expects the string sequence that AsRuntimeVariant sends for Classes. A
                // null result gives null instead of an empty Classes.
                var names = (IEnumerable<string>?)VariantConverter.AsObject(value);
                if (names == null)
                {
                    return null;
                }

                return new Classes(names);

            case var t when t == typeof(IReadOnlyList<WindowTransparencyLevel>):
                // Unknown names map to None rather than failing. For example, {"Blur", "Foo"}
                // becomes [Blur, None].
                var values = ((IEnumerable<string>?)VariantConverter.AsObject(value))?.Select(level => level switch
                {
                    "Transparent" => WindowTransparencyLevel.Transparent,
                    "Blur" => WindowTransparencyLevel.Blur,
                    "AcrylicBlur" => WindowTransparencyLevel.AcrylicBlur,
                    "Mica" => WindowTransparencyLevel.Mica,
                    _ => WindowTransparencyLevel.None
                }).ToArray();

                if (values is null)
                {
                    // An absent list becomes the one-element array [None] instead of null.
                    values = [WindowTransparencyLevel.None];
                }

                return values;
        }

        return base.AsObjectValue(value, propertyType);
    }

    /// <summary>
    /// Walks from the style up through parents that are StyleBase and pushes each Style selector or
    /// ControlTheme target type name. The stack then yields the outermost first, so a style nested
    /// in a ControlTheme for Button reads "Button &lt;selector&gt;". Parents with neither a
    /// selector nor a target type add nothing.
    /// </summary>
    private static string GetFullSelector(StyleBase style)
    {
        var stack = new Stack<string>();
        while (style != null)
        {
            if (style is Style s && s.Selector is {} sel)
            {
                stack.Push(sel.ToString()!);
            } else if (style is ControlTheme ct && ct.TargetType is {} tt)
            {
                stack.Push(tt.Name);
            }

            style = style.Parent as StyleBase;
        }

        return string.Join(" ", stack);
    }
}
