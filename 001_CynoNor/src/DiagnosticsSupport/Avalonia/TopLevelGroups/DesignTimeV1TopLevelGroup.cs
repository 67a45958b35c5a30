/*
 * Tracks the one window that the Avalonia remote designer entry point holds in a private static
 * field, which is read through reflection, and exposes it as a top-level snapshot of zero or one
 * entries. TryCreate returns an instance only in design mode, and only when that field can be
 * found. Once started, a background loop polls the field every 500 ms and posts added or removed
 * notifications to the UI thread. RefreshRootSnapshot runs the same check synchronously but posts
 * nothing. The poller and the snapshot readers share the cached array, and every access to it goes
 * through _lock.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

using Avalonia.Controls;
using Avalonia.Threading;

using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsSupport.Services;

namespace CynoNor.DiagnosticsSupport.Avalonia.TopLevelGroups;

internal class DesignTimeV1TopLevelGroup : AvaloniaTopLevelGroupBase
{
    /// <summary>
    /// Null while no window is known; otherwise an array holding exactly one entry, which
    /// EnsureCurrentWindow keeps in step with the reflected field.
    /// </summary>
    private TopLevelInfo[]? _windows;
    private readonly FieldInfo _currentWindowFieldInfo;

    private DesignTimeV1TopLevelGroup(FieldInfo currentWindowFieldInfo)
    {
        _currentWindowFieldInfo = currentWindowFieldInfo;
    }

    private CancellationTokenSource? _cancellationTokenSource;

    protected override void OnStarted()
    {
        // Cancels any earlier poll loop, so calling start again does not leave two loops polling
        // the same field.
        _cancellationTokenSource?.Cancel();
        _cancellationTokenSource = new CancellationTokenSource();
        _ = Task.Run(() => WaitUntilWindowIsSet(_cancellationTokenSource.Token));  // No warning if await is omitted
    }

    protected override void OnStopped()
    {
        // Cancelling the token makes the pending Task.Delay throw, which ends the loop through its
        // catch.
        _cancellationTokenSource?.Cancel();
        _cancellationTokenSource = null;
    }

    public static DesignTimeV1TopLevelGroup? TryCreate()
    {
        if (!Design.IsDesignMode)
        {
            return null;
        }

        // With throwOnError false, a missing type yields null instead of an exception, and
        // TryCreate then returns null.
        FieldInfo? currentWindowFieldInfo =
            Type.GetType("Avalonia.DesignerSupport.Remote.RemoteDesignerEntryPoint, Avalonia.DesignerSupport", throwOnError: false)
                ?.GetField("s_currentWindow", BindingFlags.NonPublic | BindingFlags.Static);
        if (currentWindowFieldInfo is not null)
        {
            return new DesignTimeV1TopLevelGroup(currentWindowFieldInfo);
        }

        return null;
    }

    private readonly object _lock = new();

    protected override IReadOnlyList<TopLevelInfo> LastRootSnapshot
    {
        get
        {
            lock (_lock)
            {
                return _windows ?? [];
            }
        }
    }

    protected override IReadOnlyList<TopLevelInfo> RefreshRootSnapshot()
    {
        lock (_lock)
        {
            // The caller receives the updated list directly, so no events are posted. The cache is
            // still updated, so the next poll sees no difference and stays silent too.
            EnsureCurrentWindow(notify: false);
            return _windows ?? [];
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
                    EnsureCurrentWindow(notify: true);
                }
                // When cancelled, this throws OperationCanceledException, which the catch below
                // swallows to end the task.
                await Task.Delay(500, cancellationToken);
            }
        }
        // All exceptions are ignored
        catch
        {
            // ignore
        }
    }

    private void EnsureCurrentWindow(bool notify)
    {
        // The field is static, so GetValue takes null as its instance.
        Window? currentWindow = (Window?)_currentWindowFieldInfo.GetValue(null);
        // Clear _windows if actual Window has been reset
        if (_windows is not null && currentWindow is null)
        {
            TopLevelInfo oldWin = _windows[0];
            _windows = null;
            if (notify)
            {
                // The entry is captured in oldWin before the cache is cleared. Post runs the
                // handler later on the UI thread, not inside the lock.
                Dispatcher.UIThread.Post(
                    () => OnTopLevelRemoved(oldWin));
            }
        }
        // Setting _windows if Window appeared
        else if (_windows is null && currentWindow is not null)
        {
            var newWindow = new TopLevelInfo(currentWindow.AsObjectReference());
            _windows = [newWindow];
            if (notify)
            {
                Dispatcher.UIThread.Post(
                    () => OnTopLevelAdded(newWindow));
            }
        }
        else if (_windows is not null && currentWindow is not null)
        {
            var newWindowRef = currentWindow.AsObjectReference();
            // Replacing windows if Window has changed
            if (_windows[0].Reference.Id != newWindowRef.Id)
            {
                // On replacement the previous window is reported removed before the new one is
                // added.
                TopLevelInfo oldWin = _windows[0];
                _windows = null;

                var newWindow = new TopLevelInfo(newWindowRef);
                _windows = [newWindow];
                if (notify)
                {
                    // A single posted callback guarantees that the removal handler runs before the
                    // addition handler.
                    Dispatcher.UIThread.Post(
                        () =>
                        {
                            OnTopLevelRemoved(oldWin);
                            OnTopLevelAdded(newWindow);
                        });
                }
            }
        }
    }
}
