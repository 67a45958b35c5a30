/*
 * Wraps one element tree for diagnostics: it maps live elements to NodeId values and back, walks
 * parents and children, builds TreeNode snapshots, searches, and exposes observables for child and
 * attribute changes.
 */
using System.Diagnostics.CodeAnalysis;
using CynoNor.DiagnosticsProtocol.Tree;

namespace CynoNor.DiagnosticsSupport.Services;

internal interface IElementTree
{
    TreeInfo TreeInfo { get; }
    ITopLevelGroup TopLevelGroup { get; }
    NodeId RootNodeId { get; }
    IObservable<ChildNodesChanged> ChildNodesChanged { get; }
    IObservable<NodeAttributes> NodeAttributesChanged { get; }
    NodeId GetOrCreateNodeId(object element);
    /// <summary>
    /// When false is returned, element may be null, per the MaybeNullWhen attribute.
    /// </summary>
    bool TryGetElement(NodeId nodeId, [MaybeNullWhen(false)] out object element);
    bool IsAttachedToTree(object element);
    object? GetParent(object element);
    IEnumerable<object> GetChildren(object element, bool includeTemplates);
    bool IsDescendantOf(object element, object ancestor);
    IEnumerable<string> GetSearchableProperties(object element);
    TreeNode CreateTreeNode(object element, TreeNodePredicate predicate, int depth = 0, bool includeContentPreview = false, bool isTemplateRoot = false, NodeId? parentOverride = null);
    ElementsTreeSearchResponse PerformSearch(ElementsTreeSearchRequest request);
    bool IsTopLevelBoundary(object element);
}

/// <summary>
/// Filter signature for CreateTreeNode: a node, its depth and a new-template-root flag.
/// </summary>
internal delegate bool TreeNodePredicate(TreeNode node, int depth, bool newTemplateRoot);
