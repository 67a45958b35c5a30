using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace CynoNor.DiagnosticsProtocol.Runtime;

/// <summary>
/// Contains basic data necessary for referencing an object within the remote peer's runtime.
/// </summary>
/// <param name="Id">The object ID.</param>
/// <param name="TypeReference">The object type reference.</param>
[DebuggerDisplay("{DebuggerDisplay,nq}")]
record RuntimeObjectReference(RuntimeObjectId Id, TypeReference TypeReference)
{
    /// <summary>
    /// Gets the object ID.
    /// </summary>
    public RuntimeObjectId Id { get; init; } = Id;

    /// <summary>
    /// Gets the object type reference.
    /// </summary>
    public TypeReference TypeReference { get; init; } = TypeReference;

    /// <summary>
    /// Gets the best effort to be able to show something about the object.
    /// </summary>
    public string? DisplayPreview { get; init; }

    /// <summary>
    /// Without a preview, this falls back to the type name.
    /// </summary>
    public override string ToString() => DisplayPreview ?? TypeReference.Name;
    [JsonIgnore] string DebuggerDisplay => (DisplayPreview is not null) ? (DisplayPreview) : $"({TypeReference.Name}) {Id}";
    /// <summary>
    /// Equality uses Id alone, so TypeReference and DisplayPreview are ignored. Two references with
    /// the same Id but different previews compare equal.
    /// </summary>
    public virtual bool Equals(RuntimeObjectReference? other) => Id == other?.Id;
    /// <summary>
    /// This must stay consistent with Equals, so it hashes only Id.
    /// </summary>
    public override int GetHashCode() => Id.GetHashCode();
}
