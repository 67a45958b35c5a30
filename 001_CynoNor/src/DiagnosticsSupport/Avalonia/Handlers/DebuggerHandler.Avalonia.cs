/*
 * Turns debugger protocol breakpoints into live Avalonia subscriptions, one kind for routed events
 * and one for property changes, and lets log observers subscribe to breakpoint hits. Each
 * CreateBreakpoint resolves the placement's ids through the registries and returns null when they
 * cannot be resolved. The returned instance either hooks a single target, held weakly, or hooks
 * every object, and calls Trigger on a hit. The same observer list is handed to every instance,
 * which unhooks itself in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Avalonia;
using Avalonia.Interactivity;
using CynoNor.DiagnosticsProtocol;
using CynoNor.DiagnosticsProtocol.Application;
using CynoNor.DiagnosticsProtocol.Debugger;
using CynoNor.DiagnosticsSupport.Services;

namespace CynoNor.DiagnosticsSupport.Avalonia.Handlers;

internal class DebuggerHandler : DebuggerHandlerBase, ILoggerObservable
{
    private readonly LinkedList<ILoggerObserver> _logObservers = new();

    protected override BreakpointInstance? CreateBreakpoint(EventBreakpointPlacement placement,
        Breakpoint breakpoint, int breakpointId)
    {
        // A placement without ObjectId means the breakpoint applies to every object; with an id,
        // the object must exist and be Interactive.
        var target = placement.ObjectId.HasValue
            ? ClrRegistry.GetObject(placement.ObjectId.Value) as Interactive
            : null;
        if (placement.ObjectId.HasValue && target == null)
            return null;

        // An unknown routed event id also yields null, so no breakpoint is created.
        if (!AvRegistry.RoutedEvents.TryGet(placement.EventId, out var routedEvent))
            return null;

        // _logObservers is passed as the live list, not a copy, so observers added or removed
        // later are seen by breakpoints that already exist.
        return new EventBreakpointInstance(target, routedEvent, breakpoint, breakpointId, _logObservers);
    }

    protected override BreakpointInstance? CreateBreakpoint(PropertyBreakpointPlacement placement,
        Breakpoint breakpoint, int breakpointId)
    {
        var target = placement.ObjectId.HasValue
            ? ClrRegistry.GetObject(placement.ObjectId.Value) as Interactive
            : null;
        if (placement.ObjectId.HasValue && target == null)
            return null;

        // Property ids that are not in the registry give null, the same as an unresolved object.
        if (!AvRegistry.AvaloniaProperties.TryGet(placement.PropertyId, out var property))
            return null;

        return new PropertyBreakpointInstance(target, property, breakpoint, breakpointId, _logObservers);
    }

    public IDisposable Subscribe(ILoggerObserver observer)
    {
        // The returned disposable removes this observer; if the same observer is added twice, each
        // removal takes out one entry.
        _logObservers.AddLast(observer);
        return Disposable.Create(() => _logObservers.Remove(observer));
    }

    private class EventBreakpointInstance : BreakpointInstance
    {
        private readonly RoutedEvent _routedEvent;
        /// <summary>
        /// Held weakly so an armed breakpoint does not keep its target alive; if the target has
        /// been collected, Dispose has no handler to remove.
        /// </summary>
        private readonly WeakReference? _target;
        private readonly IDisposable? _handler;

        private RoutedEventArgs? _lastArgs;

        public EventBreakpointInstance(Interactive? target, RoutedEvent routedEvent, Breakpoint breakpoint,
            int id, LinkedList<ILoggerObserver> logObservers) : base(breakpoint, id, logObservers)
        {
            _routedEvent = routedEvent;
            // All three routing strategies are used with handledEventsToo true, so the breakpoint
            // fires even after another handler marks the event handled.
            var routingStrategy = RoutingStrategies.Bubble | RoutingStrategies.Direct | RoutingStrategies.Tunnel;
            if (target != null)
            {
                _target = new WeakReference(target);
#pragma warning disable AVP2006
                target.AddHandler(routedEvent, RaiseEventBreakpoint, routingStrategy, true);
#pragma warning restore AVP2006
            }
            else
            {
                // A class handler on typeof(object) receives the event for any element it is
                // raised on.
                _handler = routedEvent.AddClassHandler(typeof(object), RaiseEventBreakpoint,
                    routingStrategy, true);
            }
        }

        [DebuggerHidden]
        private void RaiseEventBreakpoint(object? sender, RoutedEventArgs e)
        {
            // The same RoutedEventArgs instance may reach this handler more than once during one
            // raise, for example on each element along the route, so a repeat of the last args is
            // ignored and each raise triggers once.
            if (!ReferenceEquals(_lastArgs, e))
            {
                _lastArgs = e;
                Trigger(e.Source);
            }
        }

        public override void Dispose()
        {
            _lastArgs = null;
            // Only one of the two subscriptions exists: the class-handler disposable when there
            // was no target, or the instance handler removed below.
            _handler?.Dispose();
            (_target?.Target as Interactive)?.RemoveHandler(_routedEvent, RaiseEventBreakpoint);
        }

        protected override void LogMessage(ILoggerObserver logObserver, object? source)
        {
            const string messageTemplate = "Breakpoint hit on event raised, Event: {RoutedEvent}";
            logObserver.Log(LogEntryVerbosity.Debug, "Debugger", source, messageTemplate, null,
                _routedEvent.OwnerType.Name + "." + _routedEvent.Name);
        }
    }

    private class PropertyBreakpointInstance : BreakpointInstance, IObserver<AvaloniaPropertyChangedEventArgs>
    {
        private readonly AvaloniaProperty _property;
        private readonly WeakReference? _target;
        private readonly IDisposable? _handler;

        public PropertyBreakpointInstance(AvaloniaObject? target, AvaloniaProperty property, Breakpoint breakpoint,
            int id, LinkedList<ILoggerObserver> logObservers) : base(breakpoint, id, logObservers)
        {
            _property = property;

            if (target != null)
            {
                _target = new WeakReference(target);
                // The target's PropertyChanged reports every property, so the handler filters for
                // this one.
                target.PropertyChanged += TargetOnPropertyChanged;
            }
            else
            {
                // Without a target, the property's Changed stream reports changes on any object;
                // this instance is the observer, and OnNext triggers on each change.
                _handler = property.Changed.Subscribe(this);
            }
        }

        [DebuggerHidden]
        [DebuggerStepThrough]
        [DebuggerNonUserCode]
        private void TargetOnPropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
        {
            // Compared by reference against the breakpoint's property object.
            if(_property == e.Property)
                Trigger(e.Sender);
        }

        public override void Dispose()
        {
            _handler?.Dispose();
            if (_target?.Target is AvaloniaObject ao)
                ao.PropertyChanged -= TargetOnPropertyChanged;
        }

        /// <summary>
        /// Completion and errors from the Changed stream are ignored; the breakpoint stays armed
        /// until Dispose.
        /// </summary>
        void IObserver<AvaloniaPropertyChangedEventArgs>.OnCompleted()
        {
        }

        void IObserver<AvaloniaPropertyChangedEventArgs>.OnError(Exception error)
        {
        }

        [DebuggerHidden]
        void IObserver<AvaloniaPropertyChangedEventArgs>.OnNext(AvaloniaPropertyChangedEventArgs value)
        {
            Trigger(value.Sender);
        }

        protected override void LogMessage(ILoggerObserver logObserver, object? source)
        {
            const string messageTemplate = "Breakpoint hit on property changed, Property: {RoutedEvent}";
            logObserver.Log(LogEntryVerbosity.Debug, "Debugger", source, messageTemplate, null,
                _property.OwnerType.Name + "." + _property.Name);
        }
    }
}
