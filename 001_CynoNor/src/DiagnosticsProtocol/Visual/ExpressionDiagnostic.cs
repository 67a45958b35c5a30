/*
 * Defines the records that describe a binding expression's diagnostics for serialization with
 * System.Text.Json. The base record carries validation state, and each sealed subtype adds the
 * fields of one expression kind. A "kind" discriminator records which subtype was written.
 */
using System.Text.Json.Serialization;
using CynoNor.DiagnosticsProtocol.Runtime;

namespace CynoNor.DiagnosticsProtocol.Visual;

/// <summary>
/// Serialized through this base type, a ResourceBindingDiagnostic gets "kind":"resource". Reading
/// maps that string back to the same subtype.
/// </summary>
[JsonPolymorphic(TypeDiscriminatorPropertyName = "kind")]
[JsonDerivedType(typeof(TemplatedBindingDiagnostic), "templated")]
[JsonDerivedType(typeof(BindingDiagnostic), "binding")]
[JsonDerivedType(typeof(MultiBindingDiagnostic), "multibinding")]
[JsonDerivedType(typeof(IndexedBindingDiagnostic), "indexed")]
[JsonDerivedType(typeof(ResourceBindingDiagnostic), "resource")]
[JsonDerivedType(typeof(UnknownBindingDiagnostic), "unknown")]
internal record class ExpressionDiagnostic {
    /// <summary>
    /// Not required, so Validation can be left null when no validation data exists.
    /// </summary>
    public ExpressionValidation Validation { get; init; }
}

/// <summary>
/// Positional record: the constructor parameters become init-only properties that compare by value.
/// </summary>
internal record class ExpressionValidation(
    bool DataValidationEnabled,
    RemoteException Error
);

internal sealed record ResourceBindingDiagnostic : ExpressionDiagnostic {
    /// <summary>
    /// Marked required, so object initializers must set ResourceKey and IsDynamic.
    /// </summary>
    public required string ResourceKey { get; init; }
    public required bool IsDynamic { get; init; }
}

internal sealed record TemplatedBindingDiagnostic : ExpressionDiagnostic {
    public required PropertyReference Property { get; init; }
    public required string Mode { get; init; }
    public RuntimeObjectReference? Converter { get; init; }
    public ValueVariant? ConverterParameter { get; init; }
    public string? ConverterCulture { get; init; }
}

internal sealed record IndexedBindingDiagnostic : ExpressionDiagnostic {
    public required PropertyReference Property { get; init; }
    public required RuntimeObjectReference Source { get; init; }
}

/// <summary>
/// Abstract and absent from the discriminator list, so it holds only the converter and fallback
/// settings its subtypes share.
/// </summary>
internal abstract record BindingBaseDiagnostic : ExpressionDiagnostic {
    public RuntimeObjectReference? Converter { get; init; }
    public string? ConverterCulture { get; init; }
    public ValueVariant? ConverterParameter { get; init; }
    public ValueVariant? TargetNullValue { get; init; }
    public ValueVariant? FallbackValue { get; init; }
    public string? StringFormat { get; init; }
}
