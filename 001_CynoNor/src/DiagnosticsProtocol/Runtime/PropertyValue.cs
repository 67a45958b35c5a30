using System.Diagnostics.CodeAnalysis;
using CynoNor.DiagnosticsProtocol.Visual;

namespace CynoNor.DiagnosticsProtocol.Runtime;

/// <summary>
/// Represents a value for an Avalonia property.
/// </summary>
/// <param name="Variant">The value variant.</param>
/// <param name="Source">The source of the value.</param>
record PropertyValue(ValueVariant Variant, PropertyValueSource Source)
{
    /// <summary>
    /// Gets the value variant.
    /// </summary>
    public ValueVariant Variant { get; init; } = Variant;

    /// <summary>
    /// Gets the source of the value.
    /// </summary>
    public PropertyValueSource Source { get; init; } = Source;

    /// <summary>
    /// Gets the property value expression, if existing.
    /// </summary>
    public ExpressionDiagnostic? Expression { get; init; }

    /// <summary>
    /// Positional deconstruction yields only Variant and Source, so Expression has to be read from
    /// its property.
    /// </summary>
    public void Deconstruct(out ValueVariant Variant, out PropertyValueSource Source)
    {
        Variant = this.Variant;
        Source = this.Source;
    }
}
