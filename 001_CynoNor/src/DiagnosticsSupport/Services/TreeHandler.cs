/*
 * Answers element-tree requests by routing each one to one of several element trees keyed by tree
 * id. A tree is picked by a non-default tree id, else by the tree owning a given node id, else by
 * the default tree: the first merged tree, or else the first tree supplied. Node requests walk
 * from an element up to its top-level boundary and rebuild only that path. Child-node requests
 * expand a node or the virtual root to a requested depth. Inspection, highlighting and search go
 * to the picked tree or the overlay service.
 */
using System.Diagnostics.CodeAnalysis;
using CynoNor.DiagnosticsProtocol;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Tree;

namespace CynoNor.DiagnosticsSupport.Services;

internal sealed class TreeHandler : ITreeService
{
    private readonly Dictionary<TreeId, IElementTree> _trees;
    private readonly IOverlayService _overlayService;
    /// <summary>
    /// Fixed in the constructor; used whenever a request has neither a set tree id nor a node id.
    /// </summary>
    private readonly TreeId _defaultTreeId;

    public TreeHandler(IEnumerable<IElementTree> trees, IOverlayService? overlayService = null)
    {
        // The sequence is read once into a list; ToDictionary throws on two trees with the same
        // id, and First throws when no trees are given.
        var treeList = trees.ToList();
        _trees = treeList.ToDictionary(t => t.TreeInfo.Id, t => t);
        // A missing overlay service is replaced by the shared null implementation, so later calls
        // need no null checks.
        _overlayService = overlayService ?? NullOverlayService.Instance;
        _defaultTreeId = treeList.FirstOrDefault(t => t.TreeInfo.Kind == ElementTreeKind.Merged)?.TreeInfo.Id
                         ?? treeList.First().TreeInfo.Id;
    }

    public static ObjectRegistry<TreeId, Tuple<string, ElementTreeKind>> TreeRegistry { get; } = new(i => new TreeId(i));

    /// <summary>
    /// Both lookups index the dictionary directly, so an unknown tree id throws
    /// KeyNotFoundException instead of returning a default.
    /// </summary>
    public NodeId GetOrCreateNodeId(object element, TreeId treeId) => _trees[treeId].GetOrCreateNodeId(element);

    public bool TryGetElement(NodeId nodeId, TreeId treeId, [MaybeNullWhen(false)] out object element) =>
        _trees[treeId].TryGetElement(nodeId, out element);

    public Task<IReadOnlyCollection<TreeInfo>> GetAvailableTrees()
    {
        return Task.FromResult<IReadOnlyCollection<TreeInfo>>(_trees.Values.Select(t => t.TreeInfo).ToList());
    }

    public IObservable<ChildNodesChanged> ChildNodesChanged(TreeId treeId)
    {
        // With no node id, an unset tree id falls back to the default tree; the parameterless
        // overload below relies on this by passing default.
        var tree = GetTree(treeId, null);
        return tree?.ChildNodesChanged ?? throw new ArgumentException("Cannot determine tree for the inspect request", nameof(treeId));
    }

    public IObservable<ChildNodesChanged> ChildNodesChanged()
    {
        return ChildNodesChanged(treeId: default);
    }

    private IElementTree? GetTree(TreeId? treeId, NodeId? nodeId)
    {
        // Look the tree by explicitly set ID
        if (treeId is { } id && id != default)
        {
            return _trees[id];
        }

        // Look for the tree by nodeId if requested
        if (nodeId is { } nid)
        {
            // A present node id of zero yields null here, and a non-zero id that no tree knows
            // makes FindTreeForNodeId throw, so neither case falls back to the default tree.
            var foundByNodeId = FindTreeForNodeId(nid);
            if (foundByNodeId is null)
            {
                return null;
            }

            return foundByNodeId;
        }

        // Otherwise use default tree
        return _trees[_defaultTreeId];
    }

    public Task<RequestedNode?> RequestNode(NodeRequest request)
    {
        var tree = GetTree(request.TreeId, request.NodeId)
                   ?? throw new ArgumentException("Cannot determine tree for the request", nameof(request));

        var requestedElement = ResolveElement(request, tree);
        // An element that cannot be resolved gives a null result, not an error.
        if (requestedElement is null)
        {
            return Task.FromResult<RequestedNode?>(null);
        }

        // The walk records each node id from the requested element up to its top-level boundary or
        // last ancestor; CreateTreeNode later keeps only these ids, so the result is that single
        // path from root down to the element.
        var nodesWhitelist = new HashSet<NodeId>();
        var controlToReturn = requestedElement;
        object? element = requestedElement;
        object? root = requestedElement;
        while (element != null)
        {
            nodesWhitelist.Add(tree.GetOrCreateNodeId(element));

            if (tree.IsTopLevelBoundary(element))
            {
                break;
            }

            var child = element;
            element = tree.GetParent(element);
            if (element is not null)
            {
                root = element;


                // Overwritten at each ancestor whose child does not count as its descendant, so it
                // ends as the highest such ancestor: for C under B under A, where C is not a
                // descendant of B but B is of A, it is B; with none it stays the requested
                // element.
                if (!tree.IsDescendantOf(child!, element))
                {
                    controlToReturn = element;
                }
            }
        }


        // Building starts at the topmost element reached, depth 0; OriginalNodeId keeps the
        // requested element's id while the main id may name an ancestor chosen above.
        var node = tree.CreateTreeNode(
            root,
            (node, depth, newTemplateRoot) => nodesWhitelist.Contains(node.Id),
            0,
            includeContentPreview: request.IncludeContentPreview);

        return Task.FromResult<RequestedNode?>(
            new RequestedNode(tree.GetOrCreateNodeId(controlToReturn), node)
            {
                OriginalNodeId = tree.GetOrCreateNodeId(requestedElement),
                TreeKind = tree.TreeInfo.Kind
            });
    }

    public Task<RequestedNode?> RequestTopLevelGroup(TreeId treeId)
    {
        var tree = GetTree(treeId, null) ?? throw new ArgumentException("Cannot determine tree for the request", nameof(treeId));

        // The virtual root wraps the tree's top-level group as an object reference and reports
        // only its item count; no children are filled in, leaving that to RequestChildNodes.
        var reference = ClrRegistry.AsObjectReference(tree.TopLevelGroup, tree.TopLevelGroup.Name);
        var node = new TreeNode(tree.RootNodeId, reference)
        {
            Attributes = new NodeAttributes(tree.RootNodeId),
            ChildrenCount = tree.TopLevelGroup.ItemsCount
        };

        return Task.FromResult<RequestedNode?>(new RequestedNode(node.Id, node)
        {
            TreeKind = tree.TreeInfo.Kind
        });
    }

    public Task<RequestedNode?> RequestTopLevelGroup()
    {
        return RequestTopLevelGroup(_defaultTreeId);
    }

    public Task<ChildNodes?> RequestChildNodes(ChildNodesRequest request)
    {
        // A negative depth means unlimited; for example, -1 becomes int.MaxValue.
        var maxDepth = request.Depth < 0 ? int.MaxValue : request.Depth;

        // Find the tree that contains this node
        var tree = FindTreeForNodeId(request.NodeId);
        if (tree is null)
        {
            return Task.FromResult<ChildNodes?>(null);
        }

        // Is it the app root?
        if (request.NodeId.Value == tree.RootNodeId)
        {
            maxDepth -= 1; // simplify the code by removing the virtual root depth
            var children = new List<TreeNode>(tree.TopLevelGroup.ItemsCount);
            foreach (var group in tree.TopLevelGroup.Items)
            {
                // Items whose object is not in the registry are skipped; each built child gets the
                // virtual root as parent, and with StopOnNextTemplate set, nodes starting a new
                // template are cut off. Requesting depth 2 here lets each group expand to depth 1,
                // since the virtual root used one level.
                if (ClrRegistry.Object.TryGet(group.Reference.Id, out var element))
                {
                    var child =
                        tree.CreateTreeNode(
                            element,
                            (_, depth, newTemplateRoot) =>
                                (!request.StopOnNextTemplate || !newTemplateRoot) && depth <= maxDepth,
                            0,
                            includeContentPreview: request.IncludeContentPreview,
                            parentOverride: request.NodeId);
                    children.Add(child);
                }
            }

            return Task.FromResult<ChildNodes?>(new ChildNodes(request.NodeId)
            {
                Children = children,
                TemplateRoot = null
            });
        }

        // NodeId is non-null here because a tree was found for it; the element is built as a
        // subtree, but only its children and template root are returned, not the node itself.
        if (tree.TryGetElement(request.NodeId!.Value, out var root))
        {
            var childrenInfo = tree.CreateTreeNode(root,
                (node, depth, newTemplateRoot) =>
                    (!request.StopOnNextTemplate || !newTemplateRoot) && depth <= maxDepth,
                0,
                includeContentPreview: request.IncludeContentPreview);
            return Task.FromResult<ChildNodes?>(new ChildNodes(request.NodeId)
            {
                Children = childrenInfo.Children, TemplateRoot = childrenInfo.TemplateRoot
            });
        }

        return Task.FromResult<ChildNodes?>(null);
    }

    public IObservable<InspectEvent> Inspect(InspectParams inspectParams)
    {
        var tree = GetTree(inspectParams.TreeId, null) 
            ?? throw new ArgumentException("Cannot determine tree for the inspect request", nameof(inspectParams));
        return _overlayService.Inspect(inspectParams, tree);
    }

    public async Task HighlightNodeAsync(NodeId? nodeId, HighlightConfig config)
    {
        // The node is looked up in every tree, not just the default; a null or unknown id clears
        // the current highlight instead of failing.
        if (nodeId.HasValue && TryGetElementFromAnyTree(nodeId.Value, out var element))
        {
            await _overlayService.HighlightAsync(element, config);
        }
        else
        {
            _overlayService.ClearHighlight();
        }
    }

    public IObservable<NodeAttributes> NodeAttributesChanged(TreeId treeId)
    {
        var tree = GetTree(treeId, null);
        return tree?.NodeAttributesChanged ?? throw new ArgumentException("Cannot determine tree for the inspect request", nameof(treeId));
    }

    public IObservable<NodeAttributes> NodeAttributesChanged()
    {
        return NodeAttributesChanged(treeId: default);
    }

    public Task<ElementsTreeSearchResponse> PerformSearch(ElementsTreeSearchRequest request)
    {
        // The scope node picks the tree when no tree id is set.
        var tree = GetTree(request.TreeId, request.ScopeNodeId)
            ?? throw new ArgumentException("Cannot determine tree for the search request", nameof(request));
        return Task.FromResult(tree.PerformSearch(request));
    }

    private bool TryGetElementFromAnyTree(NodeId nodeId, out object? element)
    {
        // Trees are tried in dictionary enumeration order, and the first that resolves the node
        // wins.
        foreach (var tree in _trees.Values)
        {
            if (tree.TryGetElement(nodeId, out element))
            {
                return true;
            }
        }

        element = null;
        return false;
    }

    private static object? ResolveElement(NodeRequest request, IElementTree tree)
    {
        // A node id takes precedence over an object id; a failed lookup in either case returns
        // null, and giving neither throws.
        if (request.NodeId is { } nodeId)
        {
            tree.TryGetElement(nodeId, out var element);
            return element;
        }

        if (request.ObjectId is { } objectId)
        {
            ClrRegistry.Object.TryGet(objectId, out var element);
            return element;
        }

        throw new ArgumentException("Either NodeId or ObjectId must be provided", nameof(request));
    }

    private IElementTree? FindTreeForNodeId(NodeId? nodeId)
    {
        // Zero counts as no node, giving null without searching.
        if (nodeId is not { Value: not 0 })
        {
            return null;
        }

        // Check each tree to see which one owns this node
        foreach (var tree in _trees.Values)
        {
            // Check if it's the root node
            if (tree.RootNodeId == nodeId)
            {
                return tree;
            }

            // Check if the element exists in this tree
            if (tree.TryGetElement(nodeId.Value, out _))
            {
                return tree;
            }
        }

        // A non-zero id unknown to every tree is an error, not null, so GetTree and
        // RequestChildNodes throw to their callers in this case.
        throw new ArgumentException("NodeId not found in any tree", nameof(nodeId));
    }
}
