/*
 * Request records for tree queries: one node, looked up by node id or runtime object id, or a
 * node's children to a required depth, either optionally with content previews.
 */
namespace CynoNor.DiagnosticsProtocol.Tree;

using System.Diagnostics.CodeAnalysis;

using CynoNor.DiagnosticsProtocol.Runtime;

#pragma warning disable IDE1006

[SuppressMessage("ReSharper", "InconsistentNaming")]
internal record NodeRequest(NodeId? NodeId, RuntimeObjectId? ObjectId)
{
    public TreeId TreeId { get; init; }
    public bool IncludeContentPreview { get; init; }
}

[SuppressMessage("ReSharper", "InconsistentNaming")]
internal record ChildNodesRequest(NodeId NodeId)
{
    public required int Depth { get; init; }
    /// <summary>
    /// Defaults to true, so an initializer that omits it gets true rather than false.
    /// </summary>
    public bool StopOnNextTemplate { get; init; } = true;
    public bool IncludeContentPreview { get; init; }
}
