/*
 * Message records for inspect mode: parameters naming the tree, window activation, mode and a
 * required highlight configuration, plus an event reporting a node and runtime object.
 */
using CynoNor.DiagnosticsProtocol.Runtime;

namespace CynoNor.DiagnosticsProtocol.Tree;

internal record InspectEvent(NodeId NodeId, RuntimeObjectId ObjectId, InspectEventMode EventMode);

internal record InspectParams
{
    public TreeId TreeId { get; init; }
    public bool ActivateWindow { get; init; }
    public InspectEventMode Mode { get; init; }
    public required HighlightConfig HighlightConfig { get; init; }
}
