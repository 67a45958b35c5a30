/*
 * Holds an object value as optional JSON plus its type reference, which TryGetType returns as is.
 */
using System.Diagnostics;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace CynoNor.DiagnosticsProtocol.Runtime;

/// <summary>
/// Represents a value of an object type.
/// </summary>
[DebuggerDisplay("{DebuggerDisplay,nq}")]
internal sealed record ObjectValueVariant(
    JsonNode? ValueAsJson,
    TypeReference TypeReference,
    string? DisplayPreview = null
) : ValueVariant
{
    /// <summary>
    /// Not serialized; without a preview, the debugger shows the type name in parentheses followed
    /// by the JSON, which is blank when null.
    /// </summary>
    [JsonIgnore]
    private string DebuggerDisplay => DisplayPreview ?? $"({TypeReference.Name}) {ValueAsJson}";

    /// <inheritdoc />
    public override TypeReference TryGetType() => TypeReference;
}
