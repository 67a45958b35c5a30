/*
 * Mirrors the window list of a design-time application lifetime, identified by one exact type
 * name, using reflection on its Windows property and WindowsChanged event. TryCreate yields an
 * instance only in design mode, for that lifetime type, and only when the property getter and the
 * event add accessor both exist. Starting subscribes to WindowsChanged. Each change event, or a
 * Closing event from a tracked window, rebuilds the cached snapshot under _lock and posts removed
 * and added notifications to the UI thread by diffing reference Ids. RefreshRootSnapshot rebuilds
 * the snapshot without notifying.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using Avalonia.Utilities;

using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsSupport.Services;

namespace CynoNor.DiagnosticsSupport.Avalonia.TopLevelGroups;

internal class DesignTimeV2TopLevelGroup : AvaloniaTopLevelGroupBase, IWeakEventSubscriber<WindowClosingEventArgs>
{
    private readonly IApplicationLifetime _lifetime;
    private readonly PropertyInfo _getWindows;
    private readonly EventInfo _windowsChanged;
    /// <summary>
    /// This one delegate instance is stored so that the same object is passed to both the add and
    /// the remove accessor.
    /// </summary>
    private readonly EventHandler _windowChangedHandler;

    private DesignTimeV2TopLevelGroup(IApplicationLifetime lifetime, PropertyInfo getWindows, EventInfo windowsChanged)
    {
        _lifetime = lifetime;
        _getWindows = getWindows;
        _windowsChanged = windowsChanged;
        _windowChangedHandler = WindowChangedHandler;
    }

    protected override void OnStarted()
    {
        // TryCreate has already checked that AddMethod is non-null.
        _windowsChanged.AddMethod!.Invoke(_lifetime, [_windowChangedHandler]);
    }

    protected override void OnStopped()
    {
        // If the event has no remove accessor, the handler simply stays attached.
        _windowsChanged.RemoveMethod?.Invoke(_lifetime, [_windowChangedHandler]);
    }

    [UnconditionalSuppressMessage("Trimming", "IL2075",
        Justification = "DesignTime is not supposed to run with trimmer, best effort support.")]
    public static DesignTimeV2TopLevelGroup? TryCreate(IApplicationLifetime lifetime)
    {
        if (!Design.IsDesignMode)
        {
            return null;
        }

        Type lifetimeType = lifetime.GetType();

        // Can't use IsAssignableTo because lifetime is declared as IDesignTimeApplicationLifetime
        if (lifetimeType.FullName != "CynoNor.Previewer.DesignerSupport.DesignTimeApplicationLifetime")
        {
            return null;
        }

        PropertyInfo? getWindows = lifetimeType.GetProperty("Windows", BindingFlags.Public | BindingFlags.Instance);
        EventInfo? windowsChanged = lifetimeType.GetEvent("WindowsChanged", BindingFlags.Public | BindingFlags.Instance);
        // Only the getter and the add accessor are required; a missing remove accessor is
        // tolerated in OnStopped.
        if (getWindows?.GetMethod != null && windowsChanged?.AddMethod != null)
        {
            return new DesignTimeV2TopLevelGroup(lifetime, getWindows, windowsChanged);
        }

        return null;
    }

    private readonly object _lock = new();
    private TopLevelInfo[]? _windows;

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
            // The cache is updated even without notifying, so a later change event diffs against
            // this state and does not re-report these windows.
            InvalidateWindows(notify: false);
            return _windows ?? [];
        }
    }

    private void WindowChangedHandler(object? sender, EventArgs e)
    {
        lock (_lock)
        {
            InvalidateWindows(notify: true);
        }
    }

    private void InvalidateWindows(bool notify)
    {
        var windows = (IReadOnlyList<Window>?)_getWindows.GetMethod!.Invoke(_lifetime, []);
        TopLevelInfo[] oldWindows = _windows ?? [];
        // A null or empty list clears the cache, and every previously known entry is then reported
        // removed.
        if (windows is null || windows.Count <= 0)
        {
            _windows = null;
            // Call removal for any
            if (notify)
            {
                foreach (TopLevelInfo old in oldWindows)
                {
                    Dispatcher.UIThread.Post(
                        () => OnTopLevelRemoved(old));
                }
            }
            return;
        }
        var sync = new TopLevelInfo[windows.Count];
        for (int i = 0; i < windows.Count; i++)
        {
            Window window = windows[i];
            RuntimeObjectReference winRef = window.AsObjectReference();
            // Known windows keep their existing TopLevelInfo, matched by Id, so only windows not
            // seen before get a new entry and a Closing subscription.
            TopLevelInfo? win = Array.Find(oldWindows, w => w.Reference.Id == winRef.Id);
            if (win is null)
            {
                win = new TopLevelInfo(winRef);
                // The subscription is weak, so the static event registration does not keep windows
                // or this group alive.
                s_closingWeakEvent.Subscribe(window, this);
            }
            sync[i] = win;
        }
        _windows = sync;
        if (notify)
        {
            // Example: with old entries {A, B} and new entries {B, C}, A is posted as removed
            // first, then C as added, and B produces no event.
            foreach (TopLevelInfo old in oldWindows)
            {
                if (Array.Find(sync, w => w.Reference.Id == old.Reference.Id) is null)
                {
                    Dispatcher.UIThread.Post(
                        () => OnTopLevelRemoved(old));
                }
            }
            foreach (TopLevelInfo added in sync)
            {
                if (Array.Find(oldWindows, w => w.Reference.Id == added.Reference.Id) is null)
                {
                    Dispatcher.UIThread.Post(
                        () => OnTopLevelAdded(added));
                }
            }
        }
    }

    // In internal Previewer window can be removed silently - without Window.Close
    // so we must explicitly watch all Window.Closing events

    private static readonly WeakEvent<Window, WindowClosingEventArgs> s_closingWeakEvent =
        WeakEvent.Register<Window, WindowClosingEventArgs>(
            (s, h) => s.Closing += h,
            (s, h) => s.Closing -= h);

    /// <summary>
    /// The handler re-reads Windows instead of removing the sender, so the snapshot always follows
    /// what the lifetime currently reports.
    /// </summary>
    void IWeakEventSubscriber<WindowClosingEventArgs>.OnEvent(object? sender, WeakEvent ev, WindowClosingEventArgs e)
    {
        lock (_lock)
        {
            InvalidateWindows(notify: true);
        }
    }
}
