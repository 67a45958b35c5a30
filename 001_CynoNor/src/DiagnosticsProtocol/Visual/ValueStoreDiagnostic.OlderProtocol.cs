/*
 * Mutable snapshot of how an Avalonia property's value is held on an object: its subscribers,
 * current, base, local and effective values, priorities, bindings and flags.
 */
using Avalonia;
using Avalonia.Data;

namespace CynoNor.DiagnosticsProtocol.Visual;

public class ValueStoreDiagnostic
{
    public AvaloniaPropertySubscriber[] PropertySubscribers { get; set; }

    /// <summary>
    /// Optional lets an unset value be told apart from a value that is set to null.
    /// </summary>
    public Optional<object?> Value { get; set; }

    public Optional<BindingValue<object?>> BaseValue { get; set; }

    public BindingValue<object?> LocalValue { get; set; }

    public BindingPriority ValuePriority { get; set; }

    public Priority[] Priorities { get; set; }

    public UncommonFields? UncommonFields { get; set; }

    public object? OriginalValue { get; set; }

    public BindingValue<object?> EffectiveValue { get; set; }

    public bool HasResource { get; set; }

    public bool HasChanges { get; set; }

    public string? EffectiveValueString { get; set; }
    public string? EffectiveValueTypeString { get; set; }

    public ExpressionDiagnostic[] Bindings { get; set; }

    public AvaloniaPropertyInfo Property { get; set; }

    public AvaloniaObjectDiagnostic.PropertyFlags Flags { get; set; }
}
