/*
 * Tracks the single window exposed by a private static field of a designer support type, read
 * through reflection, as the only top-level entry, and only in design mode. While at least one
 * subscriber exists, a background loop polls that field every 500 ms under a lock and compares it
 * with the cached entry. Changes raise added and removed events on the UI thread. Without
 * subscribers, the root list is filled lazily on read and no events are raised.
 */
using Avalonia.Threading;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace CynoNor.DiagnosticsSupport.Avalonia.TopLevelGroups
{
    class DesignTimeTopLevelGroup : AvaloniaTopLevelGroupBase
    {
        /// <summary>
        /// Null until a window has been seen; otherwise a one-element array wrapping the current
        /// window.
        /// </summary>
        private TopLevelInfo[]? _windows;
        private readonly FieldInfo _currentWindowFieldInfo;
        private readonly object _lock = new object();
        /// <summary>
        /// Controls the polling loop; it is replaced on first subscription and cleared on last
        /// unsubscription.
        /// </summary>
        private CancellationTokenSource? _cancellationTokenSource;

        private DesignTimeTopLevelGroup(FieldInfo currentWindowFieldInfo)
        {
            _currentWindowFieldInfo = currentWindowFieldInfo;
        }

        protected override void OnFirstSubscribed()
        {
            // Cancels any earlier loop before a new one starts.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = new();
            _ = Task.Run(() => WaitUntilWindowIsSet(_cancellationTokenSource.Token));
            base.OnFirstSubscribed();
        }

        protected override void OnLastUnsubscribed()
        {
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = null;
            base.OnLastUnsubscribed();
        }

        /// <summary>
        /// Returns null outside design mode or when reflection cannot find the type or its static
        /// field, so callers must handle null.
        /// </summary>
        public static DesignTimeTopLevelGroup? TryCreate()
        {
            if (!global::Avalonia.Controls.Design.IsDesignMode)
            {
                return null;
            }

            var field = Type.GetType("Avalonia.DesignerSupport.Remote.RemoteDesignerEntryPoint, Avalonia.DesignerSupport")
                ?.GetField("s_currentWindow", BindingFlags.Static | BindingFlags.NonPublic);

            if (field == null)
            {
                return null;
            }

            return new DesignTimeTopLevelGroup(field);
        }

        protected override System.Collections.Generic.ICollection<TopLevelInfo> RootTopLevels
        {
            get
            {
                lock (_lock)
                {
                    // With no subscribers nothing polls, so the first read looks up the field
                    // directly, without raising events.
                    if (_windows == null)
                    {
                        EnsureCurrentWindow(false);
                    }
                    return _windows ?? Array.Empty<TopLevelInfo>();
                }
            }
        }

        private async Task WaitUntilWindowIsSet(CancellationToken cancellationToken)
        {
            try
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    lock (_lock)
                    {
                        EnsureCurrentWindow(true);
                    }
                    // Cancellation makes Task.Delay throw; the catch below swallows that and ends
                    // the loop.
                    await Task.Delay(500, cancellationToken);
                }
            }
            catch
            {
                // Ignore
            }
        }

        /// <summary>
        /// Handles three transitions. The window can be removed, added, or replaced by one whose
        /// reference Id differs. For example, if the cached Id is 5 and the field now yields Id 7,
        /// a removal for 5 is raised and then an addition for 7.
        /// </summary>
        private void EnsureCurrentWindow(bool notify)
        {
            var currentWindow = (global::Avalonia.Controls.Window?)_currentWindowFieldInfo.GetValue(null);

            if (_windows != null && currentWindow == null)
            {
                var oldWin = _windows[0];
                _windows = null;
                if (notify)
                {
                    // The old entry is captured before _windows is cleared, and the event is
                    // posted to the UI thread because this can run on the polling task.
                    Dispatcher.UIThread.Post(() => OnTopLevelRemoved(oldWin));
                }
            }
            else if (_windows == null && currentWindow != null)
            {
                var topLevelInfo = new TopLevelInfo(
                    Services.VisualTreeNodeDescriptorsHelper.AsObjectReference(currentWindow));
                _windows = new[] { topLevelInfo };
                if (notify)
                {
                    Dispatcher.UIThread.Post(() => OnTopLevelAdded(topLevelInfo));
                }
            }
            else if (_windows != null && currentWindow != null)
            {
                var newRef = Services.VisualTreeNodeDescriptorsHelper.AsObjectReference(currentWindow);
                if (_windows[0].Reference.Id != newRef.Id)
                {
                    var oldWin = _windows[0];
                    _windows = null;

                    var topLevelInfo = new TopLevelInfo(newRef);
                    _windows = new[] { topLevelInfo };
                    if (notify)
                    {
                        // Removal is posted before addition, so listeners see the old window leave
                        // before the new one appears.
                        Dispatcher.UIThread.Post(() => OnTopLevelRemoved(oldWin));
                        Dispatcher.UIThread.Post(() => OnTopLevelAdded(topLevelInfo));
                    }
                }
            }
        }
    }
}
