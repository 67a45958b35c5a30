/*
 * Tracks top-level windows when no application lifetime lists them, using class-wide handlers for
 * Window opened and closed events, changes to WindowBase.IsActive, and focus on any control. Every
 * path turns the window into a runtime object id, stores a TopLevelInfo in a shared dictionary and
 * reports it through OnTopLevelAdded, while closing removes the entry and reports
 * OnTopLevelRemoved. Both snapshots only copy the dictionary and never rescan. Popups are
 * prepopulated when the window is already loaded, or later through a weak subscription to its
 * Loaded event.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Reactive;
using Avalonia.Utilities;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsSupport.Services;

namespace CynoNor.DiagnosticsSupport.Avalonia.TopLevelGroups;

/// <summary>
/// Non standard top level group.
/// </summary>
internal class NonStandardTopLevelGroup : AvaloniaTopLevelGroupBase, IWeakEventSubscriber<RoutedEventArgs>
{
    /// <summary>
    /// These are the subscription handles created by OnStarted; disposing them in OnStopped
    /// detaches the class handlers and the IsActive observer.
    /// </summary>
    private IDisposable? _onWindowOpened;
    private IDisposable? _onWindowClosed;
    private IDisposable? _onWindowActivated;
    private IDisposable? _onControlFocused;

    /// <inheritdoc />
    protected override void OnStarted()
    {
        // The handler is registered for both Direct and Bubble routing, so it can receive a
        // window's own event however it is raised.
        _onWindowOpened =
            Window.WindowOpenedEvent.AddClassHandler<Window>(OnWindowAdded, RoutingStrategies.Direct | RoutingStrategies.Bubble);

        _onWindowClosed =
            Window.WindowClosedEvent.AddClassHandler<Window>(OnWindowClosed, RoutingStrategies.Direct | RoutingStrategies.Bubble);

        // A window that opened before OnStarted never raises WindowOpenedEvent for this group, so
        // activation and focus act as backup discovery paths.
        _onWindowActivated = WindowBase.IsActiveProperty.Changed.Subscribe(new AnonymousObserver<AvaloniaPropertyChangedEventArgs<bool>>(OnWindowActivated));

        _onControlFocused = InputElement.GotFocusEvent.AddClassHandler<Control>(OnControlFocused, RoutingStrategies.Direct | RoutingStrategies.Bubble);
    }

    /// <inheritdoc />
    protected override void OnStopped()
    {
        // The null-conditional calls make OnStopped harmless if OnStarted never ran.
        _onWindowOpened?.Dispose();
        _onWindowClosed?.Dispose();
        _onWindowActivated?.Dispose();
        _onControlFocused?.Dispose();
    }

    #region TopLevels
    /// <summary>
    /// Bookkeeping topmost windows.
    /// </summary>
    private readonly ConcurrentDictionary<RuntimeObjectId, TopLevelInfo> _windows = [];

    /// <summary>
    /// The dictionary changes only through the event handlers, so both properties return the same
    /// copied contents.
    /// </summary>
    protected override IReadOnlyList<TopLevelInfo> LastRootSnapshot => [.. _windows.Values];

    /// <inheritdoc />
    protected override IReadOnlyList<TopLevelInfo> RefreshRootSnapshot() => [.. _windows.Values];

    /// <summary>
    /// Window closing handler.
    /// </summary>
    /// <param name="window">Window of consideration.</param>
    private void OnWindowClosed(Window window, RoutedEventArgs _)
    {
        // A window with no id from TryGetKey has no entry, so nothing is removed or reported for
        // it.
        if (ClrRegistry.Object.TryGetKey(window, out var id))
        {
            if (_windows.TryRemove(id, out var topLevelInfo))
            {
                OnTopLevelRemoved(topLevelInfo);
            }
        }
    }

    /// <summary>
    /// Window added handler.
    /// </summary>
    /// <param name="window">Window.</param>
    private void OnWindowAdded(Window window, RoutedEventArgs _)
    {
        var objRef = ClrRegistry.AsObjectReference(window);

        // GetOrAdd keeps an existing entry, but OnTopLevelAdded still runs, even for a window that
        // activation or focus had already added.
        var topLevelInfo = _windows.GetOrAdd(objRef.Id, _ => new TopLevelInfo(objRef));

        OnTopLevelAdded(topLevelInfo);

        // An unloaded window gets its popups prepopulated only when its Loaded event reaches
        // OnEvent below.
        if (window.IsLoaded)
        {
            PrePopulatePopups(window);
        }
        else
        {
            s_loadedWeakEvent.Subscribe(window, this);
        }
    }

    /// <summary>
    /// Window activated handler.
    /// </summary>
    /// <param name="obj"><see cref="Window.IsActiveProperty"/> change event args.</param>
    private void OnWindowActivated(AvaloniaPropertyChangedEventArgs<bool> obj)
    {
        if (obj.Sender is Window { IsVisible: true } window)
        {
            var objRef = ClrRegistry.AsObjectReference(window);

            // This check keeps repeated activation changes from reporting the same window again; a
            // known window that toggles IsActive causes no action.
            if (!_windows.ContainsKey(objRef.Id))
            {
                var topLevelInfo = _windows.GetOrAdd(objRef.Id, _ => new TopLevelInfo(objRef));

                OnTopLevelAdded(topLevelInfo);

                PrePopulatePopups(window);
            }
        }
    }

    /// <summary>
    /// Control focused handler.
    /// </summary>
    /// <param name="control">Focused control.</param>
    private void OnControlFocused(Control control, FocusChangedEventArgs _)
    {
        // The top level of a focused control may not be a Window, and in that case the cast yields
        // null and the focus change is ignored.
        var window = TopLevel.GetTopLevel(control) as Window;

        if (window is not null)
        {
            var objRef = ClrRegistry.AsObjectReference(window);

            if (!_windows.ContainsKey(objRef.Id))
            {
                var topLevelInfo = _windows.GetOrAdd(objRef.Id, _ => new TopLevelInfo(objRef));

                OnTopLevelAdded(topLevelInfo);

                PrePopulatePopups(window);
            }
        }
    }

    /// <summary>
    /// This receives the Loaded event subscribed in OnWindowAdded and completes the deferred popup
    /// prepopulation for that window.
    /// </summary>
    void IWeakEventSubscriber<RoutedEventArgs>.OnEvent(object? sender, WeakEvent ev, RoutedEventArgs e)
    {
        if (sender is Window window)
        {
            PrePopulatePopups(window);
        }
    }

    /// <summary>
    /// We can't rely on <see cref="Control.LoadedEvent"/> firing when attached via <see cref="Window.WindowOpenedEvent"/>, since the Window's visuals may already be initialized, so just fallback to normal clr event here.
    /// </summary>
    private static readonly WeakEvent<Window, RoutedEventArgs> s_loadedWeakEvent = WeakEvent.Register<Window, RoutedEventArgs>(
        (w, h) => w.Loaded += h, (w, h) => w.Loaded -= h
    );
    #endregion
}
