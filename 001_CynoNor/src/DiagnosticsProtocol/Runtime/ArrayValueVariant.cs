/*
 * Holds an array value as a JSON array plus its element type reference, with an optional preview
 * that replaces the debugger text.
 */
using System;
using System.Diagnostics;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace CynoNor.DiagnosticsProtocol.Runtime;

/// <summary>
/// Represents a value of an array type.
/// </summary>
[DebuggerDisplay("{DebuggerDisplay,nq}")]
internal sealed record ArrayValueVariant(
    JsonArray ValueAsJson,
    TypeReference ElementTypeReference,
    string? DisplayPreview = null
) : ValueVariant
{
    [JsonIgnore]
    private string DebuggerDisplay => DisplayPreview ?? $"[{ElementTypeReference.Name}] {ValueAsJson}";

    /// <summary>
    /// Returns the general array type, not the element type, so all arrays report the same type.
    /// </summary>
    public override TypeReference TryGetType() => TypeId.FromWellKnownType(typeof(Array));
}
