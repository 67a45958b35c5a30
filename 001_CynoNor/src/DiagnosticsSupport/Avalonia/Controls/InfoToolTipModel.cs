/*
 * Builds a read-only snapshot of an Avalonia visual for a diagnostics tooltip: its type name, its
 * name prefixed with '#', its bound size, its style classes and pseudo-classes, and optionally a
 * dictionary of selected property values. The constructor does all the work once, and every
 * property is get-only afterwards. Layout values are listed only when non-default, brushes only
 * when non-null, font and foreground only for text controls, and bitmap details only when the
 * image source is a Bitmap.
 */
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Presenters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;

namespace CynoNor.DiagnosticsSupport.Avalonia.Controls;

internal record InfoToolTipModel
{
    public InfoToolTipModel(Visual visual, bool withProperties)
    {
        var propertyInfos = new Dictionary<string, object>();

        if (withProperties)
        {
            {
                var margin = visual.GetValue(Layoutable.MarginProperty);
                // A default Thickness is all zeros, so a margin of 0,0,0,0 is left out while
                // 4,0,0,0 is listed; the padding, border and corner checks below follow the same
                // rule.
                if (margin != default)
                {
                    propertyInfos.Add(Layoutable.MarginProperty.Name, margin);
                }
            }
            {
                var padding = visual.GetValue(Decorator.PaddingProperty);
                if (padding != default)
                {
                    propertyInfos.Add(Decorator.PaddingProperty.Name, padding);
                }
            }
            {
                var borderThickness = visual.GetValue(Border.BorderThicknessProperty);
                if (borderThickness != default)
                {
                    propertyInfos.Add(Border.BorderThicknessProperty.Name, borderThickness);
                }
            }
            {
                var cornerRadius = visual.GetValue(Border.CornerRadiusProperty);
                if (cornerRadius != default)
                {
                    propertyInfos.Add(Border.CornerRadiusProperty.Name, cornerRadius);
                }
            }
            switch (visual)
            {
                case TextBlock or TextBox or TextPresenter:
                {
                    // Size and family name share one entry, so a size of 14 gives "14, " followed
                    // by the family name, or just "14, " when there is no family.
                    propertyInfos.Add("Font", $"{visual.GetValue(TextElement.FontSizeProperty)}, {visual.GetValue(TextElement.FontFamilyProperty)?.Name}");
                    // Unlike the brushes below, the foreground is added even when it is null.
                    propertyInfos.Add(TextElement.ForegroundProperty.Name, visual.GetValue(TextElement.ForegroundProperty));
                    break;
                }
            }
            {
                var background = visual.GetValue(Border.BackgroundProperty);
                if (background != null)
                {
                    propertyInfos.Add(Border.BackgroundProperty.Name, background);
                }
            }
            {
                var borderBrush = visual.GetValue(Border.BorderBrushProperty);
                if (borderBrush != null)
                {
                    propertyInfos.Add(Border.BorderBrushProperty.Name, borderBrush);
                }
            }
            {
                var selectionBrush = visual.GetValue(TextBox.SelectionBrushProperty);
                if (selectionBrush != null)
                {
                    propertyInfos.Add(TextBox.SelectionBrushProperty.Name, selectionBrush);
                }
            }
            {
                var selectionForegroundBrush = visual.GetValue(TextBox.SelectionForegroundBrushProperty);
                if (selectionForegroundBrush != null)
                {
                    propertyInfos.Add(TextBox.SelectionForegroundBrushProperty.Name, selectionForegroundBrush);
                }
            }
            {
                if (visual.GetValue(Image.SourceProperty) is Bitmap { } bitmap)
                {
                    propertyInfos.Add("Pixel Size", bitmap.PixelSize);
                    propertyInfos.Add("Pixel Format", bitmap.Format);
                    propertyInfos.Add("Alpha Format", bitmap.AlphaFormat);
                }
            }
            {
                var zIndex = visual.GetValue(Visual.ZIndexProperty);
                // Only a positive ZIndex is listed; both 0 and negative values are left out.
                if (zIndex > 0)
                {
                    propertyInfos.Add("ZIndex", zIndex);
                }
            }
            {
                if (visual is Layoutable layoutable)
                {
                    // This is null until the control has been measured at least once, and then no
                    // entry is added.
                    if (LayoutInformation.GetPreviousMeasureConstraint(layoutable) is { } constraint)
                    {
                        propertyInfos.Add("Measure Constraint", constraint);
                    }
                }
            }
        }

        // ":pointerover" is removed first. The rest are grouped by a leading colon: the true group
        // holds pseudo-classes and the false group holds style classes.
        var classes = visual.Classes.Where(c => c != ":pointerover").GroupBy(c => c.StartsWith(":")).ToArray();

        Type = visual.GetType().Name;
        var name = visual.Name;
        // A null or empty name gives null rather than a bare "#".
        Name = name is { Length: > 0 } ? $"#{name}" : null;
        BoundSize = visual.Bounds.Size;
        // Each style class gets a '.' prefix, so "primary" and "large" become ".primary.large".
        // With no such group the result is an empty string.
        Classes = string.Concat(classes.FirstOrDefault(g => !g.Key)?.Select(c => $".{c}").ToArray() ?? []);
        // Pseudo-classes already start with ':' and are joined as they are, for example
        // ":focus:disabled".
        PseudoClasses = string.Concat(classes.FirstOrDefault(g => g.Key)?.ToArray() ?? []);
        Properties = propertyInfos;
    }

    public string Type { get; }

    public string? Name { get; }

    public Size BoundSize { get; }

    public string Classes { get; }

    public string PseudoClasses { get; }

    public IReadOnlyDictionary<string, object?> Properties { get; }
}
