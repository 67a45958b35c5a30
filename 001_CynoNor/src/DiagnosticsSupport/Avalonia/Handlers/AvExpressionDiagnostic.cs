/*
 * Converts Avalonia bindings into protocol diagnostic records, both from binding declarations
 * written as markup extensions and from live binding expressions attached to properties. Both
 * entry points pick a record type by matching the input, copy mode, converter, culture, parameter
 * and fallback settings into it, and recurse into multi-binding children with OneWay as their
 * default mode. Live expressions are mostly Avalonia internals, so they are recognised by runtime
 * type name and read through reflection, with private FieldInfo lookups cached in static fields on
 * first use. GetConverterDescription gives readable names to the built-in converter singletons,
 * and every non-null expression record carries its validation state.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Data.Core;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.PropertyStore;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Visual;
using CynoNor.DiagnosticsSupport.Services;
using static CynoNor.DiagnosticsSupport.Utilities.ReflectionHelper;

namespace CynoNor.DiagnosticsSupport.Avalonia.Handlers;

internal static class AvExpressionDiagnostic
{
    /// <summary>
    /// Gets binding expressions that defined as a markup extensions (Path="...").
    /// </summary>
    public static ExpressionDiagnostic? FromExtension(object e, BindingMode defaultMode, RuntimeObjectConverter objectConverter)
    {
        // The first matching case wins. defaultMode replaces BindingMode.Default in Mode, so a
        // binding left at Default on a property whose default is TwoWay is reported as "TwoWay"
        // rather than "Default".
        switch (e)
        {
            // Children use OneWay as their default mode, not the caller's defaultMode, and a child
            // that matches no case becomes a null entry in the array.
            case MultiBinding multiBinding:
                return new MultiBindingDiagnostic
                {
                    Bindings = multiBinding.Bindings.Select(a => FromExtension(a, BindingMode.OneWay, objectConverter)).ToArray(),
                    Converter = multiBinding.Converter.AsObjectReference(GetConverterDescription(multiBinding.Converter)),
                    ConverterCulture = multiBinding.ConverterCulture?.Name,
                    ConverterParameter = objectConverter.AsRuntimeVariant(multiBinding.ConverterParameter),
                    FallbackValue = objectConverter.AsRuntimeVariant(multiBinding.FallbackValue),
                    TargetNullValue = objectConverter.AsRuntimeVariant(multiBinding.TargetNullValue),
                    StringFormat = multiBinding.StringFormat,
                };
            // A null or empty path is reported as ".", so a CompiledBinding with no path gets the
            // Description ".".
            case CompiledBinding compiledBinding:
                return new BindingDiagnostic
                {
                    Description = compiledBinding.Path?.ToString() is { Length: > 0 } path ? path : ".",
                    Mode = compiledBinding.Mode == BindingMode.Default ? defaultMode.ToString() : compiledBinding.Mode.ToString(),
                    UpdateSourceTrigger = compiledBinding.UpdateSourceTrigger.ToString(),
                    StringFormat = compiledBinding.StringFormat,
                    Converter = compiledBinding.Converter.AsObjectReference(GetConverterDescription(compiledBinding.Converter)),
                    ConverterCulture = compiledBinding.ConverterCulture?.Name,
                    ConverterParameter = objectConverter.AsRuntimeVariant(compiledBinding.ConverterParameter),
                    FallbackValue = objectConverter.AsRuntimeVariant(compiledBinding.FallbackValue),
                    TargetNullValue = objectConverter.AsRuntimeVariant(compiledBinding.TargetNullValue),
                    Source = compiledBinding.Source.AsObjectReference(),
                };
            // Here the path is a plain string checked with IsNullOrWhiteSpace, so a
            // whitespace-only path also falls back to ".".
            case ReflectionBinding reflectionBinding:
                return new BindingDiagnostic
                {
                    Description = string.IsNullOrWhiteSpace(reflectionBinding.Path) ? "." : reflectionBinding.Path,
                    Mode = reflectionBinding.Mode == BindingMode.Default ? defaultMode.ToString() : reflectionBinding.Mode.ToString(),
                    UpdateSourceTrigger = reflectionBinding.UpdateSourceTrigger.ToString(),
                    StringFormat = reflectionBinding.StringFormat,
                    Converter = reflectionBinding.Converter.AsObjectReference(GetConverterDescription(reflectionBinding.Converter)),
                    ConverterCulture = reflectionBinding.ConverterCulture?.Name,
                    ConverterParameter = objectConverter.AsRuntimeVariant(reflectionBinding.ConverterParameter),
                    FallbackValue = objectConverter.AsRuntimeVariant(reflectionBinding.FallbackValue),
                    TargetNullValue = objectConverter.AsRuntimeVariant(reflectionBinding.TargetNullValue),
                    Source = reflectionBinding.Source.AsObjectReference(),
                };
            // The key is turned into text with ToString, so a non-string key shows its ToString
            // output and a null key leaves ResourceKey null.
            case DynamicResourceExtension dynamicResource:
                return new ResourceBindingDiagnostic
                {
                    ResourceKey = dynamicResource.ResourceKey?.ToString(),
                    IsDynamic = true,
                };
            case StaticResourceExtension staticResource:
                return new ResourceBindingDiagnostic
                {
                    ResourceKey = staticResource.ResourceKey?.ToString(),
                    IsDynamic = false,
                };
            // Only the target property, mode and converter settings are copied for template
            // bindings; no source, fallback or string format is set.
            case TemplateBinding templateBinding:
                return new TemplatedBindingDiagnostic
                {
                    Property = templateBinding.Property.AsPropertyReference(),
                    Mode = templateBinding.Mode == BindingMode.Default ? defaultMode.ToString() : templateBinding.Mode.ToString(),
                    Converter = templateBinding.Converter.AsObjectReference(GetConverterDescription(templateBinding.Converter)),
                    ConverterCulture = templateBinding.ConverterCulture?.Name,
                    ConverterParameter = objectConverter.AsRuntimeVariant(templateBinding.ConverterParameter),
                };
            // Anything else, including plain values, gives null rather than an unknown-binding
            // record.
            default:
                return null;
        }
    }

    /// <summary>
    /// Gets binding expressions that defined as ...Binding() methods.
    /// </summary>
    public static ExpressionDiagnostic? FromExpression(BindingExpressionBase? e, BindingMode defaultMode, RuntimeObjectConverter objectConverter)
    {
        // The method works in three steps: capture the validation state, drop a BindingExpression
        // whose leaf node cannot be read, then switch on the runtime type name. A
        // StringFormatMultiValueConverter is unwrapped, so its Format becomes StringFormat and its
        // Inner converter is the one reported. A DynamicResourceExpression's key is the last
        // space-separated word of its Description, e.g. "x Foo" gives "Foo". Other
        // UntypedBindingExpressionBase types keep their Description, and any other non-null object
        // is reported by its type name.
        ExpressionValidation? validation = null;

        if (e is not null)
        {
            // The data validation state is read through the internal IValueEntry interface. The
            // error is wrapped so that it can be sent to the remote side.
            object?[] args = [null, null];
            // Reflection writes the method's out values back into args, which is why the error is
            // read from args[1] after the call; the bool return value is the state.
            var state = (bool)s_getDataValidationState.Invoke(e, args)!;
            var error = (Exception?)args[1];
            // A null error gives a null exception, so a binding without an error still gets a
            // validation record.
            var exception = error is null ? null : new RemoteException(error);
            validation = new ExpressionValidation(state, exception);
        }

        // This test runs before the switch, so the BindingExpression arm, which reads LeafNode
        // through LeafSource, is only reached once that read has been shown to succeed.
        if (e?.GetType().Name == "BindingExpression" && IsLeafNodeInaccessible((UntypedBindingExpressionBase)e))
            return null;

        // The arms are ordered from the most to the least specific. The binding classes are
        // internal to Avalonia, so they are told by name and read by reflection. The last two
        // UntypedBindingExpressionBase arms must stay in this order, or dynamic resources fall
        // into the unknown case.
        return e switch
        {
            UntypedBindingExpressionBase multiBinding when e.GetType().Name == "MultiBindingExpression" => new MultiBindingDiagnostic
            {
                Bindings = Read<UntypedBindingExpressionBase[]>(multiBinding, "Expressions")!.Select(a => FromExpression(a, BindingMode.OneWay, objectConverter)).ToArray(),
                StringFormat = (Read<IMultiValueConverter>(multiBinding, "Converter") as StringFormatMultiValueConverter)?.Format,
                Converter = Read<IMultiValueConverter>(multiBinding, "Converter") is StringFormatMultiValueConverter { Inner: { } inner }
                    ? inner.AsObjectReference(GetConverterDescription(inner))
                    : Read<IMultiValueConverter>(multiBinding, "Converter")?.AsObjectReference(GetConverterDescription(Read<IMultiValueConverter>(multiBinding, "Converter"))),
                ConverterCulture = Read<CultureInfo>(multiBinding, "ConverterCulture")?.Name,
                ConverterParameter = objectConverter.AsRuntimeVariant(Read<object>(multiBinding, "ConverterParameter")),
                FallbackValue = objectConverter.AsRuntimeVariant(Read<object>(multiBinding, "FallbackValue")),
                TargetNullValue = objectConverter.AsRuntimeVariant(Read<object>(multiBinding, "TargetNullValue")),
                Validation = validation,
            },
            UntypedBindingExpressionBase binding when e.GetType().Name == "BindingExpression" => new BindingDiagnostic
            {
                Description = Read<string>(binding, "Description") is { } description && !string.IsNullOrWhiteSpace(description) ? description : ".",
                Mode = GetBindingMode(binding) is var mode && mode == BindingMode.Default ? defaultMode.ToString() : mode.ToString(),
                UpdateSourceTrigger = Read<UpdateSourceTrigger>(binding, "UpdateSourceTrigger").ToString(),
                StringFormat = Read<string>(binding, "StringFormat"),
                Converter = Read<IValueConverter>(binding, "Converter").AsObjectReference(GetConverterDescription(Read<IValueConverter>(binding, "Converter"))),
                ConverterCulture = Read<CultureInfo>(binding, "ConverterCulture")?.Name,
                ConverterParameter = objectConverter.AsRuntimeVariant(Read<object>(binding, "ConverterParameter")),
                FallbackValue = objectConverter.AsRuntimeVariant(Read<object>(binding, "FallbackValue")),
                TargetNullValue = objectConverter.AsRuntimeVariant(Read<object>(binding, "TargetNullValue")),
                Source = LeafSource(binding).AsObjectReference(),
                IsSourceAttachedTreeNode = LeafSource(binding) is StyledElement element && IsAttachedToTheTree(element),
                Validation = validation,
            },
            UntypedBindingExpressionBase templateBinding when e.GetType().Name == "TemplateBindingExpression" => new TemplatedBindingDiagnostic
            {
                Property = Read<AvaloniaProperty>(templateBinding, "TargetProperty").AsPropertyReference(),
                Mode = GetTemplateBindingMode(templateBinding) is var mode && mode == BindingMode.Default ? defaultMode.ToString() : mode.ToString(),
                Validation = validation,
            },
            UntypedBindingExpressionBase indexerBinding when e.GetType().Name == "IndexerBindingExpression" => new IndexedBindingDiagnostic
            {
                Property = GetIndexerBindingSourceProperty(indexerBinding).AsPropertyReference(),
                Source = GetIndexerBindingSource(indexerBinding).AsObjectReference(),
                Validation = validation,
            },
            UntypedBindingExpressionBase untypedBindingExpression when e.GetType().Name == "DynamicResourceExpression" => new ResourceBindingDiagnostic
            {
                ResourceKey = Read<string>(untypedBindingExpression, "Description").Split(' ').Last(),
                IsDynamic = true,
                Validation = validation,
            },
            UntypedBindingExpressionBase untypedBindingExpression => new UnknownBindingDiagnostic
            {
                Description = Read<string>(untypedBindingExpression, "Description"),
                Validation = validation,
            },
            not null => new UnknownBindingDiagnostic
            {
                Description = e.GetType().Name,
                Validation = validation,
            },
            _ => null,
        };
    }

    /// <summary>
    /// Walks the logical parents up to the first Visual. The element counts as attached only when
    /// that visual has a top level. A chain with no Visual gives false.
    /// </summary>
    private static bool IsAttachedToTheTree(StyledElement element)
    {
        // Each step moves to the logical Parent. The loop stops at the first Visual, which may be
        // the starting element itself.
        while (element is not global::Avalonia.Visual)
        {
            if (element.Parent is not { } parent)
                return false;
            element = parent;
        }

        // GetTopLevel returns null for a visual that is not in a TopLevel's tree, which makes the
        // result false.
        return global::Avalonia.Controls.TopLevel.GetTopLevel((global::Avalonia.Visual)element) != null;
    }

    /// <summary>
    /// Each check compares by reference, so only these exact shared instances get a name. For
    /// example, BoolConverters.Not gives "BoolConverters.Not", while an equivalent converter
    /// created separately gives null.
    /// </summary>
    private static string? GetConverterDescription(object? converter)
    {
        // A null converter also fails this check and returns null.
        if (converter is not IValueConverter and not IMultiValueConverter)
            return null;
        if (converter == ObjectConverters.Equal)
            return nameof(ObjectConverters) + "." + nameof(ObjectConverters.Equal);
        if (converter == ObjectConverters.IsNull)
            return nameof(ObjectConverters) + "." + nameof(ObjectConverters.IsNull);
        if (converter == ObjectConverters.NotEqual)
            return nameof(ObjectConverters) + "." + nameof(ObjectConverters.NotEqual);
        if (converter == ObjectConverters.IsNotNull)
            return nameof(ObjectConverters) + "." + nameof(ObjectConverters.IsNotNull);
        if (converter == BoolConverters.And)
            return nameof(BoolConverters) + "." + nameof(BoolConverters.And);
        if (converter == BoolConverters.Or)
            return nameof(BoolConverters) + "." + nameof(BoolConverters.Or);
        if (converter == BoolConverters.Not)
            return nameof(BoolConverters) + "." + nameof(BoolConverters.Not);
        if (converter == StringConverters.IsNullOrEmpty)
            return nameof(StringConverters) + "." + nameof(StringConverters.IsNullOrEmpty);
        if (converter == StringConverters.IsNotNullOrEmpty)
            return nameof(StringConverters) + "." + nameof(StringConverters.IsNotNullOrEmpty);
        return null;
    }

    /// <summary>
    /// Each getter below fills its cache from the first expression's runtime type. Because ??=
    /// assigns a null lookup as well, a failed lookup is tried again on the next call.
    /// </summary>
    private static FieldInfo? s_bindingModeField;
    private static FieldInfo? s_templateBindingModeField;
    private static FieldInfo? s_sourcePropertyField;
    private static FieldInfo? s_sourceField;
    /// <summary>
    /// The lookup runs once, when the class is first used, and finds the interface by its
    /// assembly-qualified name. If the type or method is not found, the static initializer throws
    /// and every later use of the class fails.
    /// </summary>
    private static readonly MethodInfo s_getDataValidationState =
        Type.GetType("Avalonia.PropertyStore.IValueEntry, Avalonia.Base")!.GetMethod("GetDataValidationState")!;

    /// <summary>
    /// Gives the Source of the binding's LeafNode, or null when there is no leaf node. The
    /// BindingExpression arm calls it twice, once for the reference and once for the tree check.
    /// </summary>
    private static object? LeafSource(UntypedBindingExpressionBase binding) =>
        Read<object>(binding, "LeafNode") is { } leaf ? Read<object>(leaf, "Source") : null;

    /// <summary>
    /// DynamicDependency keeps the private _mode field from being trimmed, so the reflective lookup
    /// can still find it.
    /// </summary>
    [DynamicDependency("_mode", "Avalonia.Data.Core.BindingExpression", "Avalonia.Base")]
    private static BindingMode GetBindingMode(UntypedBindingExpressionBase expr)
    {
        // The cached field is reused whatever the type of later expressions; only the
        // BindingExpression arm calls this getter.
        var field = s_bindingModeField ??= expr.GetType().GetField("_mode", BindingFlags.Instance | BindingFlags.NonPublic);
        var value = field?.GetValue(expr);
        // A missing field and a null value both end here, so an Avalonia build without this field
        // raises MissingFieldException instead of failing on the cast.
        if (value is null)
            throw new MissingFieldException($"Field _mode not found");
        return (BindingMode)value;
    }

    /// <summary>
    /// TemplateBindingExpression has its own _mode field, so it needs a separate cache from
    /// GetBindingMode.
    /// </summary>
    [DynamicDependency("_mode", "Avalonia.Data.TemplateBindingExpression", "Avalonia.Base")]
    private static BindingMode GetTemplateBindingMode(UntypedBindingExpressionBase expr)
    {
        var field = s_templateBindingModeField ??= expr.GetType().GetField("_mode", BindingFlags.Instance | BindingFlags.NonPublic);
        var value = field?.GetValue(expr);
        if (value is null)
            throw new MissingFieldException($"Field _mode not found");
        return (BindingMode)value;
    }

    [DynamicDependency("_sourceProperty", "Avalonia.Data.Core.IndexerBindingExpression", "Avalonia.Base")]
    private static AvaloniaProperty GetIndexerBindingSourceProperty(UntypedBindingExpressionBase expr)
    {
        // The cache is filled only from IndexerBindingExpression instances, because only the
        // indexer arm calls this getter.
        var field = s_sourcePropertyField ??=
            expr.GetType().GetField("_sourceProperty", BindingFlags.Instance | BindingFlags.NonPublic);
        var value = field?.GetValue(expr);
        if (value is null)
            throw new MissingFieldException($"Field _sourceProperty not found");
        return (AvaloniaProperty)value;
    }

    private static AvaloniaObject GetIndexerBindingSource(UntypedBindingExpressionBase expr)
    {
        // Like the other getters, this throws MissingFieldException when the field is missing or
        // holds null.
        var field = s_sourceField ??=
            expr.GetType().GetField("_source", BindingFlags.Instance | BindingFlags.NonPublic);
        var value = field?.GetValue(expr);
        if (value is null)
            throw new MissingFieldException($"Field _source not found");
        return (AvaloniaObject)value;
    }

    /// <summary>
    /// Any exception from the read counts as inaccessible, not only a missing member, and the value
    /// that was read is thrown away.
    /// </summary>
    internal static bool IsLeafNodeInaccessible(UntypedBindingExpressionBase exp)
    {
        try
        {
            _ = Read<object>(exp, "LeafNode");
            return false;
        }
        catch
        {
            return true;
        }
    }
}
