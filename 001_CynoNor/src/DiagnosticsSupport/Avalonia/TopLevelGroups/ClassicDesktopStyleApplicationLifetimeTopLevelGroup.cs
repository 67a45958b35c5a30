/*
 * Tracks the windows of a classic desktop lifetime as top-level entries keyed by runtime object
 * id. The constructor seeds the dictionary from the lifetime's current Windows. OnStarted
 * subscribes to change notifications when the Windows collection provides them, and OnStopped
 * removes that handler, so the two calls are meant to be paired. Between those calls, the handler
 * updates the dictionary one window at a time and reports each change through OnTopLevelAdded or
 * OnTopLevelRemoved. RefreshRootSnapshot rebuilds the dictionary from the whole Windows list
 * without reporting anything.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsSupport.Services;

namespace CynoNor.DiagnosticsSupport.Avalonia.TopLevelGroups
{
    /// <summary>
    /// Classic desktop application lifetime top-level group.
    /// </summary>
    internal class ClassicDesktopStyleApplicationLifetimeTopLevelGroup : AvaloniaTopLevelGroupBase
    {
        /// <summary>
        /// Held weakly, so this group does not keep the lifetime alive; once it is collected, start
        /// and stop do nothing and a refresh empties the group.
        /// </summary>
        private readonly WeakReference<IClassicDesktopStyleApplicationLifetime> _lifetime;

        /// <summary>
        /// The constructor, the collection-changed handler and RefreshRootSnapshot all write here,
        /// and TryAdd or GetOrAdd keeps the first TopLevelInfo stored for an id.
        /// </summary>
        private readonly ConcurrentDictionary<RuntimeObjectId, TopLevelInfo> _windows = [];

        public ClassicDesktopStyleApplicationLifetimeTopLevelGroup(IClassicDesktopStyleApplicationLifetime lifetime)
        {
            _lifetime = new(lifetime);

            foreach (var window in lifetime.Windows)
            {
                var objRef = ClrRegistry.AsObjectReference(window);

                // A window listed twice maps to the same id, so TryAdd leaves the first entry in
                // place.
                _windows.TryAdd(objRef.Id, new TopLevelInfo(objRef));
            }
        }

        /// <inheritdoc />
        protected override void OnStarted()
        {
            // monitor outbound avalonia windows

            if (!_lifetime.TryGetTarget(out var lt))
            {
                return;
            }

            // When Windows gives no change notifications, window changes reach the dictionary only
            // through RefreshRootSnapshot.
            if (lt.Windows is INotifyCollectionChanged notifyCollectionChanged)
            {
                notifyCollectionChanged.CollectionChanged += OnWindowsCollectionChanged;
            }

            foreach (var window in lt.Windows)
            {
                // The constructor seeds entries for these windows but does not prepopulate their
                // popups, so that step happens here for windows that were already open at start.
                PrePopulatePopups(window);
            }
        }

        /// <inheritdoc />
        protected override void OnStopped()
        {
            if (!_lifetime.TryGetTarget(out var lt))
            {
                return;
            }

            if (lt.Windows is INotifyCollectionChanged notifyCollectionChanged)
            {
                notifyCollectionChanged.CollectionChanged -= OnWindowsCollectionChanged;
            }
        }

        /// <summary>
        /// The spread copies the values into a new list, so callers never hold the live dictionary
        /// view.
        /// </summary>
        protected override IReadOnlyList<TopLevelInfo> LastRootSnapshot => [.. _windows.Values];

        /// <inheritdoc />
        protected override IReadOnlyList<TopLevelInfo> RefreshRootSnapshot()
        {
            if (!_lifetime.TryGetTarget(out var lifetime))
            {
                // Once the lifetime is gone, no windows can be enumerated, so every entry is
                // dropped.
                _windows.Clear();

                return [];
            }

            // For example, if the dictionary holds A and B and Windows lists B and C, then seen
            // becomes {B, C}, C is added, A is removed, and the result is B and C.
            var seen = new HashSet<RuntimeObjectId>();

            foreach (var window in lifetime.Windows)
            {
                var objRef = ClrRegistry.AsObjectReference(window);
                seen.Add(objRef.Id);

                _windows.TryAdd(objRef.Id, new TopLevelInfo(objRef));
            }

            // The Keys property of ConcurrentDictionary returns a copy, so removing entries inside
            // this loop does not break the enumeration.
            foreach (var id in _windows.Keys)
            {
                if (!seen.Contains(id))
                {
                    _windows.TryRemove(id, out _);
                }
            }

            return [.. _windows.Values];
        }

        /// <summary>
        /// Avalonia windows' collection changed event.
        /// </summary>
        private void OnWindowsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs args)
        {
            // A window gets an id only if TryGetKey finds one, and a removal is reported only when
            // an entry for that id actually existed.
            if (args.OldItems is { } oldItems)
            {
                foreach (var item in oldItems)
                {
                    if (item is Window window && ClrRegistry.Object.TryGetKey(window, out var id))
                    {
                        if (_windows.TryRemove(id, out var topLevelInfo))
                        {
                            OnTopLevelRemoved(topLevelInfo);
                        }
                    }
                }
            }

            // Pure removals carry no new items, so handling ends here.
            if (args.NewItems is not { } newItems)
            {
                return;
            }

            foreach (var item in newItems)
            {
                if (item is not Window window)
                {
                    continue;
                }

                var objRef = ClrRegistry.AsObjectReference(window);

                // OnTopLevelAdded runs even when the id already had an entry, for example a window
                // seeded by the constructor.
                var topLevelInfo =
                    _windows.GetOrAdd(objRef.Id, _ => new TopLevelInfo(objRef));

                OnTopLevelAdded(topLevelInfo);
            }
        }
    }
}
