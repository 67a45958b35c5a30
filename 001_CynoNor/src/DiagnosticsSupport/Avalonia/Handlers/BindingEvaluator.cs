/*
 * Computes a binding's current value by binding it to Value for a moment, reading the result and
 * disposing the binding, and returns null if any of this throws.
 */
using Avalonia;
using Avalonia.Data;

namespace CynoNor.DiagnosticsSupport.Avalonia.Handlers;

/// <summary>
/// Permits evaluating bindings to calculate their values.
/// </summary>
internal class BindingEvaluator : StyledElement
{
    public static readonly StyledProperty<object?> ValueProperty =
        AvaloniaProperty.Register<BindingEvaluator, object?>(nameof(Value));

    public object? Value => GetValue(ValueProperty);

    public object? TryEvaluate(BindingBase binding)
    {
        try
        {
            using (this.Bind(ValueProperty, binding))
                return GetValue(ValueProperty);
        }
        catch
        {
            return null;
        }
    }
}
