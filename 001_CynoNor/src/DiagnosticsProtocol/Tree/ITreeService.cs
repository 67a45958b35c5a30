/*
 * Remote diagnostics service for browsing element trees: it lists trees, fetches nodes and their
 * children, searches, highlights and inspects nodes, and exposes observables for child and
 * attribute changes. Several members come in pairs, with and without a TreeId.
 */
using CynoNor.DiagnosticsProtocol.Tree;
using CoreRPC.CodeGen;

namespace CynoNor.DiagnosticsProtocol.Tree;

internal interface ITreeService
{
    Task<IReadOnlyCollection<TreeInfo>> GetAvailableTrees();
    IObservable<ChildNodesChanged> ChildNodesChanged(TreeId treeId);
    IObservable<ChildNodesChanged> ChildNodesChanged();
    Task<RequestedNode> RequestNode(NodeRequest request);
    Task<RequestedNode> RequestTopLevelGroup(TreeId treeId);
    Task<RequestedNode> RequestTopLevelGroup();
    Task<ChildNodes> RequestChildNodes(ChildNodesRequest request);
    IObservable<InspectEvent> Inspect(InspectParams inspectParams);
    Task HighlightNodeAsync(NodeId? nodeId, HighlightConfig config);
    IObservable<NodeAttributes> NodeAttributesChanged(TreeId treeId);
    IObservable<NodeAttributes> NodeAttributesChanged();
    Task<ElementsTreeSearchResponse> PerformSearch(ElementsTreeSearchRequest request);
}

/// <summary>
/// Starts at 1, so default(TreeSearchDirection) is 0 and matches no member.
/// </summary>
internal enum TreeSearchDirection
{
    Forward = 1,
    Back = 2,
}

internal enum InspectEventMode
{
    HighlightNode = 1,
    InspectNodeClick = 2,
    InspectNodeFocus = 3,
}
