/*
 * Base for top-level groups: it combines root top levels supplied by a subclass snapshot with
 * popups and embedded roots found at run time, and reports additions and removals to observers.
 * Class-wide listeners for popup open state and control load and unload are attached when the
 * first observer subscribes and detached when the last one leaves, which also clears the extra
 * entries. Extras are keyed by registry object id, and listing skips any extra whose id already
 * appears among the roots, so no top level shows up twice.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Embedding;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Reactive;
using Avalonia.VisualTree;
using CynoNor.DiagnosticsProtocol;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsSupport.Avalonia.Controls;
using CynoNor.DiagnosticsSupport.Services;
using Window = Avalonia.Controls.Window;

namespace CynoNor.DiagnosticsSupport.Avalonia.TopLevelGroups
{
    internal abstract class AvaloniaTopLevelGroupBase :
        ObserversList<TopLevelInfoChange>,
        ITopLevelGroup
    {
        /// <summary>
        /// Holds popups and embedded roots; an entry is added when a popup opens or an embedded
        /// root loads, and removed when it closes or unloads.
        /// </summary>
        private readonly ConcurrentDictionary<RuntimeObjectId, TopLevelInfo> _extras = new();

        private IDisposable? _popupSubscription;
        private IDisposable? _embeddedLoadedSubscription;
        private IDisposable? _embeddedUnloadedSubscription;

        /// <summary>
        /// OnFirstSubscribed reads this before calling RefreshRootSnapshot, so the two lists show
        /// which roots changed while nobody was subscribed.
        /// </summary>
        protected abstract IReadOnlyList<TopLevelInfo> LastRootSnapshot { get; }
        protected abstract IReadOnlyList<TopLevelInfo> RefreshRootSnapshot();

        public virtual string Name => "Application";

        /// <summary>
        /// Handlers are attached before the diff. Example: old roots [A, B] and new roots [B, C]
        /// raise a removal for A, then an addition for C.
        /// </summary>
        protected sealed override void OnFirstSubscribed()
        {
            _popupSubscription = Popup.IsOpenProperty.Changed.Subscribe(
                new AnonymousObserver<AvaloniaPropertyChangedEventArgs<bool>>(OnPopupIsOpenChanged, _ => { }));
            _embeddedLoadedSubscription = Control.LoadedEvent.AddClassHandler<Control>(OnEmbeddedControlRootLoaded);
            _embeddedUnloadedSubscription = Control.UnloadedEvent.AddClassHandler<Control>(OnEmbeddedControlRootUnloaded);
            OnStarted();

            var oldTopLevelsList = LastRootSnapshot;
            var newTopLevelList = RefreshRootSnapshot();

            foreach (var topLevelInfo in oldTopLevelsList)
            {
                if (!ContainsId(newTopLevelList, topLevelInfo.Reference.Id))
                    OnTopLevelRemoved(topLevelInfo);
            }

            foreach (var topLevelInfo in newTopLevelList)
            {
                if (!ContainsId(oldTopLevelsList, topLevelInfo.Reference.Id))
                    OnTopLevelAdded(topLevelInfo);
            }
        }

        protected sealed override void OnLastUnsubscribed()
        {
            _popupSubscription?.Dispose();
            _embeddedLoadedSubscription?.Dispose();
            _embeddedUnloadedSubscription?.Dispose();
            // Extras are emptied, so popups still open at this point are reported again only when
            // they reopen or through PrePopulatePopups.
            _extras.Clear();

            OnStopped();
        }

        protected virtual void OnStarted()
        {
        }

        protected virtual void OnStopped()
        {
        }

        /// <summary>
        /// The IsOpen listener only sees later changes, so popups already open under a window are
        /// reported through this method.
        /// </summary>
        protected void PrePopulatePopups(Window window)
        {
            foreach (var popup in window.GetVisualDescendants().OfType<Popup>())
            {
                if (popup.IsOpen)
                    OnTopLevelAdded(GetOrAddPopupTopLevelInfo(popup));
            }
        }

        private void OnPopupIsOpenChanged(AvaloniaPropertyChangedEventArgs<bool> obj)
        {
            var popup = (Popup)obj.Sender;
            // Tooltip popups and diagnostics overlay popups are never tracked.
            if (popup.Child is ToolTip
                || popup.GetValue(DiagnosticsOverlayLayer.IsDebugOverlayProperty))
            {
                return;
            }
            // Each time IsOpen becomes true an addition is raised, with GetOrAdd reusing any
            // existing entry; a removal is raised only when the popup has a registry id and is
            // still in the extras.
            if (popup.IsOpen)
                OnTopLevelAdded(GetOrAddPopupTopLevelInfo(popup));
            else if (ClrRegistry.Object.TryGetKey(popup, out var key)
                     && _extras.TryRemove(key, out var topLevelInfo))
            {
                OnTopLevelRemoved(topLevelInfo);
            }
        }

        private void OnEmbeddedControlRootLoaded(Control control, RoutedEventArgs e)
        {
            // The Loaded class handler fires for every control; only one whose visual parent is an
            // EmbeddableControlRoot marks that root as loaded.
            if (control.GetVisualParent() is not EmbeddableControlRoot embeddedControlRoot)
                return;

            var topLevelInfo = GetOrAddEmbeddedTopLevelInfo(embeddedControlRoot);

            // A root the subclass already lists is removed from extras and no event is raised,
            // since it is already reported as a root.
            if (ContainsId(RefreshRootSnapshot(), topLevelInfo.Reference.Id)) 
            {
                _extras.TryRemove(topLevelInfo.Reference.Id, out _);
                return;
            }

            OnTopLevelAdded(topLevelInfo);
        }

        private void OnEmbeddedControlRootUnloaded(Control control, RoutedEventArgs args)
        {
            if (control.GetVisualParent() is not EmbeddableControlRoot embeddedControlRoot)
                return;
            
            if (ClrRegistry.Object.TryGetKey(embeddedControlRoot, out var key)
                && _extras.TryRemove(key, out var topLevelInfo))
            {
                OnTopLevelRemoved(topLevelInfo);
            }
        }

        private TopLevelInfo GetOrAddPopupTopLevelInfo(Popup popup)
        {
            var objRef = ClrRegistry.AsObjectReference(popup, $"{popup.GetType().Name} ({popup.Child?.GetType().Name})");
            return _extras.GetOrAdd(objRef.Id, _ => new TopLevelInfo(objRef) { IsPopup = true });
        }

        private TopLevelInfo GetOrAddEmbeddedTopLevelInfo(EmbeddableControlRoot root)
        {
            var objRef = ClrRegistry.AsObjectReference(root);
            return _extras.GetOrAdd(objRef.Id, _ => new TopLevelInfo(objRef) { IsEmbedded = true });
        }

        /// <summary>
        /// Lazy iterator: the root snapshot is refreshed each time enumeration starts, roots are
        /// yielded first, then extras not already among the roots.
        /// </summary>
        public IEnumerable<TopLevelInfo> Items
        {
            get
            {
                var rootTopLevels = RefreshRootSnapshot();
                foreach (var topLevelInfo in rootTopLevels)
                    yield return topLevelInfo;

                foreach (var topLevelInfo in _extras.Values)
                {
                    if (!ContainsId(rootTopLevels, topLevelInfo.Reference.Id))
                        yield return topLevelInfo;
                }
            }
        }

        /// <summary>
        /// Uses the same filter as Items. Example: roots [W1, W2] and extras [P1, W2] count as 3.
        /// </summary>
        public int ItemsCount
        {
            get
            {
                var rootTopLevels = RefreshRootSnapshot();
                int count = rootTopLevels.Count;
                foreach (var topLevelInfo in _extras.Values)
                {
                    if (!ContainsId(rootTopLevels, topLevelInfo.Reference.Id))
                        count++;
                }
                return count;
            }
        }

        /// <summary>
        /// The boolean in TopLevelInfoChange is true for an addition and false for a removal.
        /// </summary>
        protected void OnTopLevelAdded(TopLevelInfo topLevel)
            => OnNext(new TopLevelInfoChange(topLevel, true));

        protected void OnTopLevelRemoved(TopLevelInfo topLevel)
            => OnNext(new TopLevelInfoChange(topLevel, false));

        /// <summary>
        /// Linear scan comparing reference ids; it returns false for an empty list.
        /// </summary>
        private static bool ContainsId(IReadOnlyList<TopLevelInfo> list, RuntimeObjectId id)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Reference.Id == id)
                    return true;
            }
            return false;
        }
    }
}
