/*
 * Answers the diagnostics tree protocol for a running Avalonia application: it builds TreeNode
 * snapshots of controls, answers node and child requests, highlights controls, runs searches and
 * pushes change notifications. Node ids come from AvRegistry.ControlNodes, and id 0 stands for the
 * application's top-level group. The recursive builder CreateTreeNodeFromStyledElementTemplated
 * serves every request. When template subtrees are aggregated it walks logical children, otherwise
 * visual ones, and a predicate decides which nodes get their children built. Each built node
 * registers its Classes with a static attributes observable, and child-change events come from an
 * observable that hooks Avalonia only while it has subscribers.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using CynoNor.DiagnosticsProtocol;
using CynoNor.DiagnosticsProtocol.Tree;
using CynoNor.DiagnosticsSupport.Avalonia.Controls;
using CynoNor.DiagnosticsSupport.Avalonia.TopLevelGroups;
using CynoNor.DiagnosticsSupport.Services;
using CynoNor.DiagnosticsProtocol.Runtime;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;

namespace CynoNor.DiagnosticsSupport.Avalonia.Handlers
{
    internal sealed class TreeHandler : CynoNor.DiagnosticsProtocol.Tree.ITreeService
    {
        /// <summary>
        /// Static, so it is shared by every TreeHandler instance; each node the builder produces
        /// registers its Classes here, which is how NodeAttributesChanged reports later
        /// pseudo-class changes.
        /// </summary>
        private static readonly AttributesObserverList s_attributesChanged = new();
        private static readonly OverlayInspectListener _listener = new OverlayInspectListener();

        private readonly AvTreeSearch _treeSearch;
        private readonly AvaloniaApplicationTopLevelGroup _topLevelGroup;
        private readonly ChildNodesUpdatedObservable _childNodesChangedObservable;

        /// <summary>
        /// Assumes an Avalonia application already exists; Application.Current is passed on with
        /// the null check suppressed.
        /// </summary>
        public TreeHandler()
            : this(global::Avalonia.Application.Current!)
        {
        }

        public TreeHandler(global::Avalonia.Application application)
        {
            // The same group instance feeds search and the child-change observable, so all three
            // see one set of top levels.
            _topLevelGroup = new AvaloniaApplicationTopLevelGroup(application);
            _treeSearch = new AvTreeSearch(_topLevelGroup);
            _childNodesChangedObservable = new ChildNodesUpdatedObservable(_topLevelGroup);
        }

        public IObservable<ChildNodesUpdatedEvent> ChildNodesChanged()
        {
            return _childNodesChangedObservable;
        }

        /// <summary>
        /// Builds a tree rooted at the topmost ancestor that expands only the path down to the
        /// requested element. For a Button in a StackPanel in a Window, the whitelist holds
        /// {Button, StackPanel, Window}; siblings along the path still appear as nodes but get no
        /// children built.
        /// </summary>
        public Task<RequestNodeResults?> RequestNode(RequestNodeParams request)
        {
            // Unknown ids, or objects that are not StyledElements, yield a null result rather than
            // an error.
            if (!ObjectService.Object.TryGet(request.ObjectId, out object? result) || result is not StyledElement resultElement) return Task.FromResult<RequestNodeResults?>(null);

            HashSet<AvNodeId> nodesWhitelist = new HashSet<AvNodeId>();

            StyledElement? currentElement = resultElement;
            StyledElement? rootParent = resultElement;
            while (currentElement != null)
            {
                nodesWhitelist.Add(AvRegistry.ControlNodes.GetOrCreateKey(currentElement));
                // Walking stops at a Popup, so a request for something inside a popup returns a
                // tree rooted at the popup itself.
                if (currentElement is Popup) break;

                // With aggregation the walk follows logical parents, matching the logical-child
                // walk in the builder; popup hosts always step through the logical Parent whatever
                // the flag.
                currentElement = request.AggregateTemplateSubtrees || currentElement is IPopupHost
                    ? currentElement.Parent
                    : (currentElement as Visual)?.GetVisualParent();
                if (currentElement != null)
                {
                    // Updated only for non-null ancestors, so after the loop it holds the last
                    // element reached, or the element itself if it has no parent.
                    rootParent = currentElement;
                }
            }
            
            if (!nodesWhitelist.Any()) return Task.FromResult<RequestNodeResults?>(null);

            // This predicate ignores depth and template boundaries; membership in the ancestor set
            // alone decides expansion.
            TreeNode elementListNode = CreateTreeNodeFromStyledElementTemplated(
                rootParent,
                request.AggregateTemplateSubtrees,
                (node, _, _) => nodesWhitelist.Contains(node.Id));
            
            // The first argument names the requested element, so the client can find it inside the
            // returned subtree.
            return Task.FromResult<RequestNodeResults?>(new RequestNodeResults(
                AvRegistry.ControlNodes.GetOrCreateKey(resultElement),
                elementListNode));
        }

        /// <summary>
        /// Id 0 is the group. Only its child count is sent, and the top levels themselves are
        /// fetched later through RequestChildNodes with id 0.
        /// </summary>
        public Task<RequestNodeResults?> RequestTopLevelGroup()
        {
            ObjectReference objectReference = ObjectService.AsObjectReference(_topLevelGroup, ((ITopLevelGroup)_topLevelGroup).Name);
            TreeNode node = new TreeNode(new AvNodeId(0), objectReference)
            {
                Attributes = new NodeAttributes((AvNodeId)0),
                ChildrenCount = ((ITopLevelGroup)_topLevelGroup).ItemsCount
            };

            return Task.FromResult<RequestNodeResults?>(new RequestNodeResults(node.Id, node));
        }

        public Task<RequestChildNodesResults?> RequestChildNodes(RequestChildNodesParams request)
        {
            // A negative depth means unlimited. The predicate expands a node while its depth is at
            // most maxDepth. With Depth 1, the root (0) and its children (1) are expanded, so
            // grandchildren at depth 2 are returned unexpanded.
            int maxDepth = request.Depth < 0 ? int.MaxValue : request.Depth;
            // The lambda captures the maxDepth variable, not its value, so the decrement in the
            // id-0 branch below also changes this predicate.
            TreeNodePredicate predicate = (_, depth, newTemplateRoot) =>
                (!request.StopOnNextTemplate || !newTemplateRoot) && depth <= maxDepth;

            // hijack 0 as top level node
            if (request.NodeId == (AvNodeId)0)
            {
                // since 0 is top level group, we need to dig one step deeper than requested
                maxDepth -= 1;

                // With Depth 1, maxDepth becomes 0, so each top level is expanded and its direct
                // children are not. For unlimited depth, int.MaxValue minus one cannot overflow.
                AvaloniaApplicationTopLevelGroup? topLevelGroup = _topLevelGroup;
                var children = new List<TreeNode>(((ITopLevelGroup)topLevelGroup).ItemsCount);
                foreach (var item in ((ITopLevelGroup)topLevelGroup).Items)
                {
                    // Items whose reference no longer resolves to a StyledElement are skipped, so
                    // the list can be shorter than ItemsCount.
                    if (ObjectService.Object.TryGet(item.Reference.Id, out var result) && result is StyledElement element)
                    {
                        // parentOverride makes every top level report the group id 0 as its
                        // parent.
                        TreeNode newNode = CreateTreeNodeFromStyledElementTemplated(
                            element,
                            request.AggregateTemplateSubtrees,
                            predicate,
                            parentOverride: request.NodeId);
                        children.Add(newNode);
                    }
                }

                return Task.FromResult<RequestChildNodesResults?>(new RequestChildNodesResults(request.NodeId)
                {
                    Children = children,
                    TemplateRoot = null
                });
            }

            // The node is rebuilt from scratch and only its children and template root are
            // returned; the rebuilt node itself is discarded.
            if (AvRegistry.ControlNodes.TryGet(request.NodeId, out var ave))
            {
                TreeNode node =
                    CreateTreeNodeFromStyledElementTemplated(
                        ave,
                        request.AggregateTemplateSubtrees,
                        predicate
                    );

                //we reset the ID to NodeId they requested, because we can have special case Ids
                return Task.FromResult<RequestChildNodesResults?>(new RequestChildNodesResults(request.NodeId)
                {
                    Children = node.Children, TemplateRoot = node.TemplateRoot,
                });
            }

            return Task.FromResult<RequestChildNodesResults?>(null);
        }

        public IObservable<EventParams> Inspect(InspectParams inspectParams)
        {
            return _listener.Get(inspectParams);
        }

        /// <summary>
        /// A null id, an unknown id or a non-visual element clears every overlay layer. A visual
        /// with no overlay layer leaves the existing highlight untouched.
        /// </summary>
        public Task HighlightNodeAsync(AvNodeId? nodeId, HighLightConfig config)
        {
            if (nodeId.HasValue && AvRegistry.ControlNodes.TryGet(nodeId.Value, out var element)
                && element is Visual visual)
            {
                var diagnosticsOverlayLayer = DiagnosticsOverlayLayer.GetDiagnosticsOverlayLayer(visual);
                if (diagnosticsOverlayLayer != null)
                {
                    diagnosticsOverlayLayer.SetHighlightedControl(visual, config);
                }
            }
            else
            {
                DiagnosticsOverlayLayer.ClearLayers();
            }

            return Task.CompletedTask;
        }

        public IObservable<NodeAttributes> NodeAttributesChanged()
        {
            return s_attributesChanged;
        }

        public Task<SearchResult> PerformSearch(SearchParams request)
        {
            return Task.FromResult(_treeSearch.PerformSearch(request));
        }

        /// <summary>
        /// Pseudo-classes are the class entries starting with ":"; the set removes duplicates and
        /// is sized to the full class count as an upper bound.
        /// </summary>
        private static NodeAttributes GetAttributes(AvNodeId nodeId, StyledElement element)
        {
            var pseudoClassesSet = new HashSet<string>(element.Classes.Count);
            foreach (var className in element.Classes)
            {
                if (className.StartsWith(":")) pseudoClassesSet.Add(className);
            }

            var result = new NodeAttributes(nodeId);
            result.PseudoClasses = pseudoClassesSet.ToArray();
            result.IsPopup = element is Popup;
            return result;
        }

        /// <summary>
        /// Builds one node and, where the predicate allows, its subtree. The depth counts from the
        /// node the build started at. Ids are created on demand here, which is what later lets
        /// requests by id resolve these elements.
        /// </summary>
        private static TreeNode CreateTreeNodeFromStyledElementTemplated(
            StyledElement element,
            bool aggregateTemplates,
            TreeNodePredicate predicate,
            int depth = 0,
            bool isTemplateRoot = false,
            AvNodeId? parentOverride = default)
        {
            int childrenCount;
            IEnumerable<StyledElement> visualChildren;
            StyledElement? parent;
            Control? slotContent = null;

            // Popups always, and templated controls when aggregating, list their logical children,
            // which hides template internals. The count includes logical children that are not
            // StyledElements, so it can exceed the number of nodes built.
            if ((aggregateTemplates && element is TemplatedControl) || element is Popup)
            {
                visualChildren = ((ILogical)element).LogicalChildren.OfType<StyledElement>();
                childrenCount = ((ILogical)element).LogicalChildren.Count;
                parent = element.Parent;
            }
            else if (aggregateTemplates
                     && element is ContentPresenter contentPresenter
                     && element.TemplatedParent is Visual templatedParent
                     && templatedParent.LogicalChildren is { } logicalChildren
                     && logicalChildren.Count == 1
                     && ReferenceEquals(logicalChildren[0], contentPresenter.Child))
            {
                visualChildren = [];
                childrenCount = contentPresenter.Child != null ? 1 : 0;
                parent = element.Parent;
                slotContent = contentPresenter.Child;
            }
            else
            {
                // Otherwise the visual tree is used; a StyledElement that is not a Visual gets no
                // children and no parent.
                visualChildren = (element as Visual)?.VisualChildren ?? [];
                childrenCount = (element as Visual)?.VisualChildren.Count ?? 0;
                parent = (element as Visual)?.GetVisualParent();
            }

            var children = new List<TreeNode>();
            AvNodeId nodeKey = AvRegistry.ControlNodes.GetOrCreateKey(element);
            ObjectReference objRef = ObjectService.AsObjectReference(element, null);
            TreeNode newNode = new TreeNode(nodeKey, objRef)
            {
                Name = element.Name,
                StyleKeyType = ObjectService.AsTypeReference(element.StyleKey),
                ChildrenCount = childrenCount,
                ParentId = parentOverride ?? (parent != null ? AvRegistry.ControlNodes.GetOrCreateKey(parent) : null),
                Children = children,
                Attributes = GetAttributes(nodeKey, element)
            };
            // Called on every build; the observer list keeps at most one listener per Classes
            // collection, so repeated builds do not stack listeners.
            s_attributesChanged.SubscribeOnClasses(nodeKey, element);

            if (aggregateTemplates)
            {
                // A slot ContentPresenter is not a TemplatedControl, so it gets no template root,
                // only the template parent and slot ids.
                if (element is TemplatedControl || slotContent != null)
                {
                    // The template root is the first visual child of a templated control that has
                    // a template. It is built at depth + 1 and flagged, so StopOnNextTemplate can
                    // cut expansion there; the root node itself is built regardless of the
                    // predicate.
                    var templateChild = (element as TemplatedControl)?.Template is not null
                        ? (element as TemplatedControl)?.GetVisualChildren().FirstOrDefault()
                        : null;
                    TreeNode? templateRoot = templateChild != null
                        ? CreateTreeNodeFromStyledElementTemplated(templateChild, aggregateTemplates,
                            predicate, depth + 1, true)
                        : null;

                    // `with` copies property values, so the copy still holds the same children
                    // list that the loop below fills.
                    newNode = newNode with
                    {
                        TemplateRoot = templateRoot,
                        TemplateParentId = element.TemplatedParent is StyledElement templatedParent
                            ? AvRegistry.ControlNodes.GetOrCreateKey(templatedParent)
                            : default(AvNodeId),
                        SlotContentId = slotContent != null ? AvRegistry.ControlNodes.GetOrCreateKey(slotContent) : null
                    };
                }
            }

            // The selection and overlay layers are reported as nodes but never expanded.
            if (element is TextSelectorLayer or DiagnosticsOverlayLayer) return newNode;

            // When the predicate refuses, Children stays empty while ChildrenCount still reports
            // the real number, letting the client fetch more later.
            if (predicate(newNode, depth, isTemplateRoot))
            {
                foreach (var visualChild in visualChildren)
                {
                    TreeNode newChild = CreateTreeNodeFromStyledElementTemplated(
                        visualChild, aggregateTemplates, predicate, depth + 1);
                    children.Add(newChild);
                }
            }

            return newNode;
        }

        /// <summary>
        /// Takes the node just built, its depth from the build root and whether it was entered as a
        /// template root; returns whether its children should be built.
        /// </summary>
        private delegate bool TreeNodePredicate(TreeNode node, int depth, bool newTemplateRoot);

        /// <summary>
        /// Observable for child nodes being changed. Written manually instead of using observables to avoid overhead.
        /// </summary>
        private class ChildNodesUpdatedObservable : ObservableBase<ChildNodesUpdatedEvent>,
            IObserver<AvaloniaPropertyChangedEventArgs<StyledElement>>, IObserver<ObserverEvent>
        {
            private readonly ITopLevelGroup _topLevelGroup;
            /// <summary>
            /// Static and single-valued: an event equal to the previous one by its != operator is
            /// dropped across all elements, but alternating events are not filtered.
            /// </summary>
            private static ChildNodesUpdatedEvent? _lastChildNodesChanged;
            private IDisposable? _templateSub;
            private IDisposable? _parentSub;
            private IDisposable? _topLevelGroupSub;

            public ChildNodesUpdatedObservable(ITopLevelGroup topLevelGroup)
            {
                _topLevelGroup = topLevelGroup;
            }

            /// <summary>
            /// Avalonia hooks are installed only when the first subscriber arrives and disposed
            /// after the last one leaves.
            /// </summary>
            protected override void OnFirstSubscribed()
            {
                base.OnFirstSubscribed();
                // A class handler, so template application on any TemplatedControl in the app
                // reaches this observer.
                _templateSub =
                    TemplatedControl.TemplateAppliedEvent.AddClassHandler<TemplatedControl>(OnTemplateApplied,
                        RoutingStrategies.Direct | RoutingStrategies.Bubble, handledEventsToo: false);
                // Parent changes anywhere in the app arrive here; both the old and the new parent
                // may produce an event.
                _parentSub = StyledElement.ParentProperty.Changed.Subscribe(this);
                _topLevelGroupSub = _topLevelGroup.Subscribe((IObserver<ObserverEvent>)this);
            }

            protected override void OnLastUnsubscribed()
            {
                _templateSub?.Dispose();
                _parentSub?.Dispose();
                _topLevelGroupSub?.Dispose();
                base.OnLastUnsubscribed();
            }

            private void OnTemplateApplied(TemplatedControl control, TemplateAppliedEventArgs _)
            {
                if (TryGetChildNodesChanged(control, out var childNodesChanged))
                {
                    OnNext(childNodesChanged);
                }
            }

            /// <summary>
            /// Any top-level group change is reported against node 0, with a flag saying whether
            /// any top levels remain.
            /// </summary>
            void IObserver<ObserverEvent>.OnNext(ObserverEvent value)
            {
                OnNext(new ChildNodesUpdatedEvent(new AvNodeId(0), _topLevelGroup.ItemsCount > 0,
                    isTemplateRoot: false));
            }


            void IObserver<AvaloniaPropertyChangedEventArgs<StyledElement>>.OnNext(
                AvaloniaPropertyChangedEventArgs<StyledElement> parentChanged)
            {
                StyledElement? oldParent = parentChanged.OldValue.GetValueOrDefault();
                if (oldParent != null && TryGetChildNodesChanged(oldParent, out var oldParentChanged))
                {
                    OnNext(oldParentChanged);
                }

                StyledElement? newParent = parentChanged.NewValue.GetValueOrDefault();
                if (newParent != null && TryGetChildNodesChanged(newParent, out var newParentChanged))
                {
                    OnNext(newParentChanged);
                }
            }

            /// <summary>
            /// Only elements that already have an id, meaning they were sent to the client, produce
            /// events. The has-children flag uses the logical child count, and the template flag is
            /// true when a template is set.
            /// </summary>
            private static bool TryGetChildNodesChanged(
                StyledElement element,
                [NotNullWhen(true)] out ChildNodesUpdatedEvent? childNodesChanged)
            {
                if (AvRegistry.ControlNodes.TryGetKey(element, out var nodeId))
                {
                    childNodesChanged = new ChildNodesUpdatedEvent(nodeId, ((ILogical)element).LogicalChildren.Count > 0,
                        isTemplateRoot: (element as TemplatedControl)?.Template != null);

                    if (_lastChildNodesChanged != childNodesChanged)
                    {
                        _lastChildNodesChanged = childNodesChanged;
                        return true;
                    }
                }

                childNodesChanged = null;
                return false;
            }
        }

        private class AttributesObserverList : ObservableBase<NodeAttributes>
        {
            /// <summary>
            /// Keyed weakly by the Classes collection, so the table allows only one listener per
            /// collection and does not keep elements alive.
            /// </summary>
            private readonly ConditionalWeakTable<Classes, NodeClassesListener> _listeners = new();
            /// <summary>
            /// One last value is shared by all nodes, so only an exact repeat of the previous
            /// emission is suppressed.
            /// </summary>
            private NodeAttributes? _lastAttributes;

            /// <summary>
            /// The node id is fixed when the first listener for this Classes collection is created.
            /// </summary>
            public void SubscribeOnClasses(AvNodeId nodeId, StyledElement element)
            {
                var classes = element.Classes;
                if (!_listeners.TryGetValue(classes, out _))
                {
                    NodeClassesListener listener = new NodeClassesListener(new WeakReference<AttributesObserverList>(this), nodeId);
                    _listeners.Add(classes, listener);
                    classes.AddListener(listener);
                }
            }

            /// <summary>
            /// Detaches every listener and empties the table; later builds re-register through
            /// SubscribeOnClasses.
            /// </summary>
            protected override void OnLastUnsubscribed()
            {
                foreach (var (classes, listener) in _listeners)
                {
                    classes?.RemoveListener(listener);
                }

                _listeners.Clear();
                base.OnLastUnsubscribed();
            }

            private sealed class NodeClassesListener : IClassesChangedListener
            {
                /// <summary>
                /// A weak reference, so a listener left on a Classes collection does not keep the
                /// list alive; when the list is gone the listener detaches itself on the next
                /// change.
                /// </summary>
                private readonly WeakReference<AttributesObserverList> _parent;
                private readonly AvNodeId _nodeId;

                public NodeClassesListener(WeakReference<AttributesObserverList> parent, AvNodeId nodeId)
                {
                    _parent = parent;
                    _nodeId = nodeId;
                }

                /// <summary>
                /// Looks the element up again by id, recomputes its attributes and emits only when
                /// they differ from the last emission.
                /// </summary>
                public void Changed()
                {
                    if (AvRegistry.ControlNodes.TryGet(_nodeId, out var element))
                    {
                        if (_parent.TryGetTarget(out var observerList))
                        {
                            NodeAttributes newAttributes = GetAttributes(_nodeId, element);
                            if (observerList._lastAttributes != newAttributes)
                            {
                                observerList.OnNext(newAttributes);
                                observerList._lastAttributes = newAttributes;
                            }
                        }
                        else
                        {
                            element.Classes.RemoveListener(this);
                        }
                    }
                }
            }
        }

        private sealed class AvTreeSearch : TreeSearch<AvaloniaObject>
        {
            
            private readonly ITopLevelGroup _topLevelGroup;

            public AvTreeSearch(ITopLevelGroup topLevelGroup) : base()
            {
                _topLevelGroup = topLevelGroup;
            }

            /// <summary>
            /// Returns whole subtrees rather than direct children: a Visual yields itself and all
            /// visual descendants, and the Application yields the same for every resolvable top
            /// level.
            /// </summary>
            protected override IEnumerable<AvaloniaObject> EnumerateChildren(AvaloniaObject element)
            {
                return element switch
                {
                    Visual visual => visual.GetSelfAndVisualDescendants(),
                    Application => _topLevelGroup.Items
                        .Select(i => ObjectService.GetObject(i.Reference.Id))
                        .OfType<Visual>()
                        .SelectMany(el => el.GetSelfAndVisualDescendants()),
                    _ => [],
                };
            }
            
            /// <summary>
            /// Matches on the type name first, then on the element's Name, or on the application's
            /// Name for the Application.
            /// </summary>
            protected override bool Predicate(AvaloniaObject element, string searchTerm)
            {
                var typeMatches = SearchContains(element.GetType().Name, searchTerm);
                if (!typeMatches)
                {
                    return element switch
                    {
                        Application app => SearchContains(app.Name, searchTerm),
                        StyledElement styled => SearchContains(styled.Name, searchTerm),
                        _ => false
                    };
                }

                return true;
            }

            /// <summary>
            /// Id 0 maps to the current Application, mirroring its use as the top-level group id
            /// elsewhere.
            /// </summary>
            protected override bool TryGetElementNode(AvNodeId nodeId, out AvaloniaObject? o)
            {
                if (nodeId == (AvNodeId)0)
                {
                    o = global::Avalonia.Application.Current;
                    return true;
                }
                
                if (AvRegistry.ControlNodes.TryGet(nodeId, out var ave))
                {
                    o = ave;
                    return true;
                }
                
                o = null;
                return false;
            }

            /// <summary>
            /// The inverse mapping: StyledElements get registry ids, the Application gets 0, and
            /// any other type throws.
            /// </summary>
            protected override AvNodeId GetOrCreateElementKey(AvaloniaObject obj)
            {
                return obj switch
                {
                    StyledElement e => AvRegistry.ControlNodes.GetOrCreateKey(e),
                    global::Avalonia.Application => new AvNodeId(0),
                    _ => throw new InvalidOperationException("Unexpected object type")
                };
            }
        }
    }
}
