using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using CynoNor.DiagnosticsProtocol;
using CynoNor.DiagnosticsProtocol.Tree;
using CynoNor.DiagnosticsSupport.Avalonia.Controls;
using CynoNor.DiagnosticsSupport.Services;

namespace CynoNor.DiagnosticsSupport.Avalonia.Handlers;

/// <summary>
/// The logical or the visual tree of an application's top levels, carried over from the older
/// Avalonia TreeHandler. The logical tree lists a templated control's logical children and shows
/// its template as TemplateRoot (the older handler's "aggregated templates"); the visual tree lists
/// visual children. Popups list their logical child in both, their content living in another visual
/// tree. Node ids are this tree's own, so the two trees never share one.
/// </summary>
internal sealed class AvaloniaElementTree : IElementTree
{
    private readonly WeakObjectRegistry<NodeId, object> _nodes = new(i => new NodeId(i));
    private readonly bool _logical;
    private readonly AttributesObserverList _attributesChanged = new();
    private readonly ChildNodesChangedObservable _childNodesChanged;
    private readonly SearchProcessor _search;

    public AvaloniaElementTree(ITopLevelGroup topLevelGroup, ElementTreeKind kind)
    {
        TopLevelGroup = topLevelGroup;
        _logical = kind == ElementTreeKind.Logical;
        TreeInfo = new TreeInfo(TreeHandler.TreeRegistry.GetOrCreateKey(Tuple.Create("Avalonia", kind)), kind);
        // The group stands for the virtual root above the top levels; it is no element of the tree.
        RootNodeId = _nodes.GetOrCreateKey(topLevelGroup);
        _childNodesChanged = new ChildNodesChangedObservable(this);
        _search = new SearchProcessor(this);
    }

    public TreeInfo TreeInfo { get; }
    public ITopLevelGroup TopLevelGroup { get; }
    public NodeId RootNodeId { get; }
    public IObservable<ChildNodesChanged> ChildNodesChanged => _childNodesChanged;
    public IObservable<NodeAttributes> NodeAttributesChanged => _attributesChanged;

    public NodeId GetOrCreateNodeId(object element) => _nodes.GetOrCreateKey(element);

    public bool TryGetElement(NodeId nodeId, [MaybeNullWhen(false)] out object element) =>
        _nodes.TryGet(nodeId, out element) && nodeId != RootNodeId;

    public bool IsAttachedToTree(object element) => element switch
    {
        Visual visual when !_logical => TopLevel.GetTopLevel(visual) != null,
        ILogical logical => logical.IsAttachedToLogicalTree,
        _ => false,
    };

    public object? GetParent(object element) => element switch
    {
        // A popup host's (PopupRoot, OverlayPopupHost: IPopupHost is internal to Avalonia) visual
        // parent is not the tree that owns it: it follows its logical parent.
        StyledElement styled when _logical || styled is PopupRoot or OverlayPopupHost => styled.Parent,
        // Any other top level's visual parent is its host (see ListedChildren), no part of the tree.
        TopLevel => null,
        Visual visual => visual.GetVisualParent(),
        _ => null,
    };

    public IEnumerable<object> GetChildren(object element, bool includeTemplates)
    {
        // The tools' own drawing is never expanded (see CreateTreeNode).
        if (element is not StyledElement styled || element is TextSelectorLayer or DiagnosticsOverlayLayer)
            return [];
        var children = ListedChildren(styled, out _);
        return includeTemplates && GetTemplateRoot(styled) is { } templateRoot ? [..children, templateRoot] : children;
    }

    public bool IsDescendantOf(object element, object ancestor)
    {
        for (var child = element; GetParent(child) is { } parent; child = parent)
        {
            if (!GetChildren(parent, includeTemplates: true).Contains(child))
                return false;
            if (ReferenceEquals(parent, ancestor))
                return true;
        }
        return false;
    }

    public IEnumerable<string> GetSearchableProperties(object element)
    {
        yield return element.GetType().Name;
        if (element is StyledElement { Name: { } name })
            yield return name;
        if (GetContentPreview(element) is { } text)
            yield return text;
    }

    public bool IsTopLevelBoundary(object element) => element is TopLevel or Popup;

    public TreeNode CreateTreeNode(object element, TreeNodePredicate predicate, int depth = 0, bool includeContentPreview = false,
        bool isTemplateRoot = false, NodeId? parentOverride = null)
    {
        var styled = (StyledElement)element;
        var listed = ListedChildren(styled, out var slotContent);
        var nodeId = GetOrCreateNodeId(styled);
        var children = new List<TreeNode>();
        var node = new TreeNode(nodeId, styled.AsObjectReference())
        {
            Name = styled.Name,
            StyleKeyType = styled.StyleKey.AsTypeReference(),
            ChildrenCount = slotContent != null ? 1 : listed.Count,
            ParentId = parentOverride ?? (GetParent(styled) is { } parent ? GetOrCreateNodeId(parent) : null),
            Children = children,
            Attributes = GetAttributes(nodeId, styled),
            ContentPreview = includeContentPreview ? GetContentPreview(styled) : null,
        };
        // Later pseudo-class changes of every node sent are pushed to NodeAttributesChanged.
        _attributesChanged.Watch(this, nodeId, styled);

        if (_logical && (styled is TemplatedControl || slotContent != null))
        {
            node = node with
            {
                TemplateRoot = GetTemplateRoot(styled) is { } templateRoot
                    ? CreateTreeNode(templateRoot, predicate, depth + 1, includeContentPreview, isTemplateRoot: true)
                    : null,
                TemplateParentId = styled.TemplatedParent is StyledElement templatedParent ? GetOrCreateNodeId(templatedParent) : null,
                SlotContentId = slotContent != null ? GetOrCreateNodeId(slotContent) : null,
            };
        }

        // The tools' own drawing is listed but never expanded.
        if (styled is TextSelectorLayer or DiagnosticsOverlayLayer)
            return node;

        // The predicate sees the node built, so a node always carries its ChildrenCount, even when
        // its children are left out.
        if (predicate(node, depth, isTemplateRoot))
        {
            foreach (var child in listed)
                children.Add(CreateTreeNode(child, predicate, depth + 1, includeContentPreview));
        }
        return node;
    }

    public ElementsTreeSearchResponse PerformSearch(ElementsTreeSearchRequest request)
    {
        var response = _search.PerformSearch(new TreeSearchRequest<NodeId>(request.ScopeNodeId, request.SearchTerm,
            request.Direction != TreeSearchDirection.Back));
        return new ElementsTreeSearchResponse
        {
            SearchResultsCount = response.SearchResultsCount,
            CurrentSearchResults = response.CurrentSearchResults.ToDictionary(found => found.Key,
                found => new ElementsTreeSearchResponse.SearchItem(found.Value,
                    TryGetElement(found.Value, out var element) ? ClrRegistry.Object.GetOrCreateKey(element) : default)),
        };
    }

    /// <summary>
    /// The children a node lists: in the logical tree a templated control's logical children, and
    /// none for a template's content presenter, whose single content is listed by the templated
    /// control and only pointed at (slot); a popup's logical child; otherwise the visual children.
    /// </summary>
    private List<StyledElement> ListedChildren(StyledElement element, out Control? slotContent)
    {
        slotContent = null;
        // Avalonia 12 hosts a top level in a TopLevelHost (internal to Avalonia) that is both its
        // visual parent and its logical child: the host is not listed beneath it.
        if ((_logical && element is TemplatedControl) || element is Popup)
            return ((ILogical)element).LogicalChildren.OfType<StyledElement>()
                .Where(child => element is not TopLevel || !ReferenceEquals(child, ((Visual)element).GetVisualParent())).ToList();
        if (_logical
            && element is ContentPresenter presenter
            && element.TemplatedParent is ILogical templatedParent
            && templatedParent.LogicalChildren is [var only]
            && ReferenceEquals(only, presenter.Child))
        {
            slotContent = presenter.Child;
            return [];
        }
        return (element as Visual)?.GetVisualChildren().OfType<StyledElement>().ToList() ?? [];
    }

    /// <summary>
    /// The root of a templated control's template (its first visual child), or null without one.
    /// </summary>
    private static StyledElement? GetTemplateRoot(StyledElement element) =>
        element is TemplatedControl { Template: not null } templated ? templated.GetVisualChildren().FirstOrDefault() as StyledElement : null;

    private static string? GetContentPreview(object element) => element switch
    {
        TextBlock textBlock => textBlock.Text,
        TextBox textBox => textBox.Text,
        ContentControl { Content: string text } => text,
        _ => null,
    };

    /// <summary>
    /// Pseudo-classes are the classes with a leading colon; style classes are not reported.
    /// </summary>
    private static NodeAttributes GetAttributes(NodeId nodeId, StyledElement element) => new(nodeId)
    {
        PseudoClasses = element.Classes.Where(c => c.StartsWith(':')).Distinct().ToArray(),
        IsPopup = element is Popup,
    };

    /// <summary>
    /// Tells the tools which nodes changed children: a template applied, an element's logical
    /// parent changed (for the old and the new parent), or a top level came or went (the root).
    /// Only nodes the tools were sent are reported, and an event the same as the last is dropped.
    /// Class-wide handlers are attached only while someone listens.
    /// </summary>
    private sealed class ChildNodesChangedObservable(AvaloniaElementTree tree) : ObserversList<ChildNodesChanged>,
        IObserver<AvaloniaPropertyChangedEventArgs<StyledElement?>>, IObserver<TopLevelInfoChange>
    {
        private ChildNodesChanged? _last;
        private IDisposable? _templateSubscription;
        private IDisposable? _parentSubscription;
        private IDisposable? _topLevelSubscription;

        protected override void OnFirstSubscribed()
        {
            _templateSubscription = TemplatedControl.TemplateAppliedEvent.AddClassHandler<TemplatedControl>(
                (control, _) => Report(control), RoutingStrategies.Direct | RoutingStrategies.Bubble);
            _parentSubscription = StyledElement.ParentProperty.Changed.Subscribe(this);
            _topLevelSubscription = tree.TopLevelGroup.Subscribe(this);
        }

        protected override void OnLastUnsubscribed()
        {
            _templateSubscription?.Dispose();
            _parentSubscription?.Dispose();
            _topLevelSubscription?.Dispose();
        }

        void IObserver<TopLevelInfoChange>.OnNext(TopLevelInfoChange value) =>
            Send(new ChildNodesChanged(tree.TreeInfo.Id, tree.RootNodeId, tree.TopLevelGroup.ItemsCount > 0, false));

        void IObserver<AvaloniaPropertyChangedEventArgs<StyledElement?>>.OnNext(AvaloniaPropertyChangedEventArgs<StyledElement?> change)
        {
            if (change.OldValue.GetValueOrDefault() is { } oldParent)
                Report(oldParent);
            if (change.NewValue.GetValueOrDefault() is { } newParent)
                Report(newParent);
        }

        private void Report(StyledElement element)
        {
            if (tree._nodes.TryGetKey(element, out var nodeId))
                Send(new ChildNodesChanged(tree.TreeInfo.Id, nodeId, tree.ListedChildren(element, out var slot).Count > 0 || slot != null,
                    (element as TemplatedControl)?.Template != null));
        }

        private void Send(ChildNodesChanged change)
        {
            if (_last == change)
                return;
            _last = change;
            OnNext(change);
        }

        void IObserver<AvaloniaPropertyChangedEventArgs<StyledElement?>>.OnCompleted() { }
        void IObserver<AvaloniaPropertyChangedEventArgs<StyledElement?>>.OnError(Exception error) { }
        void IObserver<TopLevelInfoChange>.OnCompleted() { }
        void IObserver<TopLevelInfoChange>.OnError(Exception error) { }
    }

    /// <summary>
    /// Pushes a node's attributes when its pseudo-classes change, for every node the tools were
    /// sent; a set the same as the last pushed is dropped. Entries go with their elements.
    /// </summary>
    private sealed class AttributesObserverList : ObserversList<NodeAttributes>
    {
        private readonly ConditionalWeakTable<Classes, NotifyCollectionChangedEventHandler> _listeners = new();
        private NodeAttributes? _last;

        public void Watch(AvaloniaElementTree tree, NodeId nodeId, StyledElement element)
        {
            var classes = element.Classes;
            if (_listeners.TryGetValue(classes, out _))
                return;
            var weakTree = new WeakReference<AvaloniaElementTree>(tree);
            NotifyCollectionChangedEventHandler listener = (_, _) =>
            {
                if (weakTree.TryGetTarget(out var owner) && owner.TryGetElement(nodeId, out var target) && target is StyledElement styled
                    && GetAttributes(nodeId, styled) is var attributes && attributes != _last)
                {
                    _last = attributes;
                    OnNext(attributes);
                }
            };
            _listeners.Add(classes, listener);
            classes.CollectionChanged += listener;
        }
    }

    /// <summary>
    /// Searches the type names, names and text of a node and everything the tree lists beneath it
    /// (the root: every top level), templates included; an element a template shows again (the
    /// items of an items control) is found once.
    /// </summary>
    private sealed class SearchProcessor(AvaloniaElementTree tree) : TreeSearchProcessor<object, NodeId>
    {
        protected override IEnumerable<object> EnumerateChildren(object root) =>
            (ReferenceEquals(root, tree.TopLevelGroup)
                ? tree.TopLevelGroup.Items.Select(item => ClrRegistry.Object.TryGet(item.Reference.Id, out var topLevel) ? topLevel : null)
                    .OfType<StyledElement>().SelectMany(SelfAndDescendants)
                : SelfAndDescendants(root)).Distinct();

        private IEnumerable<object> SelfAndDescendants(object element) =>
            tree.GetChildren(element, includeTemplates: true).SelectMany(SelfAndDescendants).Prepend(element);

        protected override bool Predicate(object element, string searchTerm) =>
            tree.GetSearchableProperties(element).Any(text => SearchContains(text, searchTerm));

        protected override NodeId GetItemId(object element) => tree.GetOrCreateNodeId(element);

        protected override bool TryGetElementNode(NodeId nodeId, out object? element)
        {
            if (nodeId == tree.RootNodeId)
            {
                element = tree.TopLevelGroup;
                return true;
            }
            return tree.TryGetElement(nodeId, out element);
        }
    }
}
