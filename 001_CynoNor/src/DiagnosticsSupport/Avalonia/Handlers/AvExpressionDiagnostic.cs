using System;
using System.Diagnostics.CodeAnalysis;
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

namespace CynoNor.DiagnosticsSupport.Avalonia.Handlers;

/// <summary>
/// Turns Avalonia binding objects into protocol descriptions that the remote inspector can show.
/// Both entry points return null for inputs that they cannot describe.
/// </summary>
internal static class AvExpressionDiagnostic
{
    /// <summary>
    /// Gets binding expressions that defined as a markup extensions (Path="...").
    /// </summary>
    public static ExpressionDiagnostic? FromExtension(object e, BindingMode defaultMode, RuntimeObjectConverter objectConverter)
    {
        // The case order matters only where types could overlap. Any extension that is not listed
        // here gives null rather than an unknown entry.
        switch (e)
        {
            case MultiBinding multiBinding:
                // Child bindings are described with OneWay as their default mode, whatever default
                // the parent was given.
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
            // An empty or missing path is shown as ".", meaning the binding reads its source
            // object itself.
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
            // Only the resource key is reported, as text. Resolving the key is left to the
            // inspector.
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
            case TemplateBinding templateBinding:
                return new TemplatedBindingDiagnostic
                {
                    Property = templateBinding.Property.AsPropertyReference(),
                    Mode = templateBinding.Mode == BindingMode.Default ? defaultMode.ToString() : templateBinding.Mode.ToString(),
                    Converter = templateBinding.Converter.AsObjectReference(GetConverterDescription(templateBinding.Converter)),
                    ConverterCulture = templateBinding.ConverterCulture?.Name,
                    ConverterParameter = objectConverter.AsRuntimeVariant(templateBinding.ConverterParameter),
                };
            // Objects that are not bindings (plain values, other markup extensions) give null, so
            // callers can treat the result as "no expression".
            default:
                return null;
        }
    }

    /// <summary>
    /// Gets binding expressions that defined as ...Binding() methods.
    /// </summary>
    public static ExpressionDiagnostic? FromExpression(BindingExpressionBase? e, BindingMode defaultMode, RuntimeObjectConverter objectConverter)
    {
        // Validation stays null for a null expression, so a missing binding is not reported as a
        // valid one.
        ExpressionValidation? validation = null;

        if (e is not null)
        {
            // The data validation state is read through the IValueEntry interface. The error is
            // wrapped so that it can be sent to the remote side.
            var state = ((IValueEntry)e).GetDataValidationState(out _, out var error);
            var exception = error is null ? null : new RemoteException(error);
            validation = new ExpressionValidation(state, exception);
        }

        // Reading LeafNode can throw. Such expressions are skipped entirely instead of being
        // half-described.
        if (e is BindingExpression bindingExpression && IsLeafNodeInaccessible(bindingExpression))
            return null;

        // The arms are ordered from the most to the least specific. The two
        // UntypedBindingExpressionBase arms must stay in this order, or dynamic resources fall
        // into the unknown case.
        return e switch
        {
            MultiBindingExpression multiBinding => new MultiBindingDiagnostic
            {
                Bindings = multiBinding.Expressions.Select(a => FromExpression(a, BindingMode.OneWay, objectConverter)).ToArray(),
                StringFormat = (multiBinding.Converter as StringFormatMultiValueConverter)?.Format,
                Converter = multiBinding.Converter is StringFormatMultiValueConverter { Inner: { } inner }
                    ? inner.AsObjectReference(GetConverterDescription(inner))
                    : multiBinding.Converter?.AsObjectReference(GetConverterDescription(multiBinding.Converter)),
                ConverterCulture = multiBinding.ConverterCulture?.Name,
                ConverterParameter = objectConverter.AsRuntimeVariant(multiBinding.ConverterParameter),
                FallbackValue = objectConverter.AsRuntimeVariant(multiBinding.ConverterParameter),
                TargetNullValue = objectConverter.AsRuntimeVariant(multiBinding.TargetNullValue),
                Validation = validation,
            },
            BindingExpression binding => new BindingDiagnostic
            {
                Description = string.IsNullOrWhiteSpace(binding.Description) ? "." : binding.Description,
                Mode = GetBindingMode(binding) is var mode && mode == BindingMode.Default ? defaultMode.ToString() : mode.ToString(),
                UpdateSourceTrigger = binding.UpdateSourceTrigger.ToString(),
                StringFormat = binding.StringFormat,
                Converter = binding.Converter.AsObjectReference(GetConverterDescription(binding.Converter)),
                ConverterCulture = binding.ConverterCulture?.Name,
                ConverterParameter = objectConverter.AsRuntimeVariant(binding.ConverterParameter),
                FallbackValue = objectConverter.AsRuntimeVariant(binding.ConverterParameter),
                TargetNullValue = objectConverter.AsRuntimeVariant(binding.TargetNullValue),
                Source = (binding.LeafNode?.Source).AsObjectReference(),
                IsSourceAttachedTreeNode = binding.LeafNode?.Source is StyledElement element && IsAttachedToTheTree(element),
                Validation = validation,
            },
            TemplateBindingExpression templateBinding => new TemplatedBindingDiagnostic
            {
                Property = templateBinding.TargetProperty.AsPropertyReference(),
                Mode = GetBindingMode(templateBinding) is var mode && mode == BindingMode.Default ? defaultMode.ToString() : mode.ToString(),
                Validation = validation,
            },
            IndexerBindingExpression indexerBinding => new IndexedBindingDiagnostic
            {
                Property = GetIndexerBindingSourceProperty(indexerBinding).AsPropertyReference(),
                Source = GetIndexerBindingSource(indexerBinding).AsObjectReference(),
                Validation = validation,
            },
            UntypedBindingExpressionBase untypedBindingExpression when e.GetType().Name == "DynamicResourceExpression" => new ResourceBindingDiagnostic
            {
                ResourceKey = untypedBindingExpression.Description.Split(' ').Last(),
                IsDynamic = true,
                Validation = validation,
            },
            UntypedBindingExpressionBase untypedBindingExpression => new UnknownBindingDiagnostic
            {
                Description = untypedBindingExpression.Description,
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
    /// that visual has a VisualRoot. A chain with no Visual gives false.
    /// </summary>
    private static bool IsAttachedToTheTree(StyledElement element)
    {
        while (element is not global::Avalonia.Visual)
        {
            if (element.Parent is not { } parent)
                return false;
            element = parent;
        }

        // The loop exits only once the element is a Visual, so this cast cannot fail.
        return ((global::Avalonia.Visual)element).VisualRoot != null;
    }

    /// <summary>
    /// Maps the shared converter instances from ObjectConverters, BoolConverters and
    /// StringConverters to readable names, compared by reference. Any other converter gives null,
    /// and the inspector falls back to the object reference.
    /// </summary>
    private static string? GetConverterDescription(object? converter)
    {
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
    /// Reflected fields are looked up once, on first use, and cached. Concurrent first calls only
    /// repeat the same lookup.
    /// </summary>
    private static FieldInfo? s_mode1Field;
    private static FieldInfo? s_mode2Field;
    private static FieldInfo? s_sourcePropertyField;
    private static FieldInfo? s_sourceField;

    /// <summary>
    /// DynamicDependency keeps the private field when the app is trimmed. Without it the lookup
    /// returns null, and the method throws.
    /// </summary>
    [DynamicDependency("_mode", typeof(BindingExpression))]
    private static BindingMode GetBindingMode(BindingExpression expr)
    {
        // _mode is private in Avalonia. If a library update renames it, this throws
        // MissingFieldException instead of guessing a mode.
        var propertyInfo = s_mode1Field ??= typeof(BindingExpression).GetField("_mode", BindingFlags.Instance | BindingFlags.NonPublic);
        var value = propertyInfo?.GetValue(expr);
        if (value is null)
            throw new MissingFieldException($"Field _mode not found");
        return (BindingMode)value;
    }

    [DynamicDependency("_mode", typeof(TemplateBindingExpression))]
    private static BindingMode GetBindingMode(TemplateBindingExpression expr)
    {
        var propertyInfo = s_mode2Field ??= typeof(TemplateBindingExpression).GetField("_mode", BindingFlags.Instance | BindingFlags.NonPublic);
        var value = propertyInfo?.GetValue(expr);
        if (value is null)
            throw new MissingFieldException($"Field _mode not found");
        return (BindingMode)value;
    }

    [DynamicDependency("_sourceProperty", typeof(IndexerBindingExpression))]
    private static AvaloniaProperty GetIndexerBindingSourceProperty(IndexerBindingExpression expr)
    {
        var propertyInfo = s_sourcePropertyField ??=
            typeof(IndexerBindingExpression).GetField("_sourceProperty", BindingFlags.Instance | BindingFlags.NonPublic);
        var value = propertyInfo?.GetValue(expr);
        if (value is null)
            throw new MissingFieldException($"Field _sourceProperty not found");
        return (AvaloniaProperty)value;
    }

    /// <summary>
    /// Unlike the methods above, this one has no DynamicDependency for _source, so trimming may
    /// remove the field and make this throw.
    /// </summary>
    private static AvaloniaObject GetIndexerBindingSource(IndexerBindingExpression expr)
    {
        var propertyInfo = s_sourceField ??=
            typeof(IndexerBindingExpression).GetField("_source", BindingFlags.Instance | BindingFlags.NonPublic);
        var value = propertyInfo?.GetValue(expr);
        if (value is null)
            throw new MissingFieldException($"Field _source not found");
        return (AvaloniaObject)value;
    }

    /// <summary>
    /// Any exception from the LeafNode getter counts as inaccessible. The exception itself is
    /// discarded.
    /// </summary>
    internal static bool IsLeafNodeInaccessible(BindingExpression exp)
    {
        try
        {
            _ = exp.LeafNode;
            return false;
        }
        catch
        {
            return true;
        }
    }
}
