using System.Text.Json.Serialization;

namespace CynoNor.DiagnosticsProtocol.Runtime;

/// <summary>
/// Represents a type variant holding a value or reference to a complex object
/// </summary>
[JsonPolymorphic(TypeDiscriminatorPropertyName = "kind")]
[JsonDerivedType(typeof(NullValueVariant), "null")]
[JsonDerivedType(typeof(UnsetValueVariant), "unset")]
[JsonDerivedType(typeof(TypeValueVariant), "type")]
[JsonDerivedType(typeof(ExceptionValueVariant), "exception")]
[JsonDerivedType(typeof(ObjectValueVariant), "object")]
[JsonDerivedType(typeof(ArrayValueVariant), "array")]
internal abstract record ValueVariant
{
    /// <summary>
    /// Returns null when the variant carries no type information, as the null and unset variants
    /// do.
    /// </summary>
    public abstract TypeReference? TryGetType();
}

/// <summary>
/// Represents null
/// </summary>
internal sealed record NullValueVariant : ValueVariant
{
    /// <summary>
    /// Shared instance. Because records compare by value, any separately created instance still
    /// compares equal to this one.
    /// </summary>
    public static NullValueVariant Instance { get; } = new NullValueVariant();

    public override TypeReference? TryGetType() => null;
}

/// <summary>
/// Represents an unset <see cref="AvaloniaProperty"/>
/// </summary>
internal sealed record UnsetValueVariant : ValueVariant
{
    /// <summary>
    /// Marks a property with no value, which is kept distinct from a property explicitly set to
    /// null.
    /// </summary>
    public static UnsetValueVariant Instance { get; } = new UnsetValueVariant();

    public override TypeReference? TryGetType() => null;
}
