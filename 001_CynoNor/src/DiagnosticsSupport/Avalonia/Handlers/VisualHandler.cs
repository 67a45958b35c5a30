/*
 * Carries out the protocol's visual commands on Avalonia elements. Each element is resolved from
 * its RuntimeObjectId through ClrRegistry by Get, and each call returns an already completed task.
 * The handler keeps state across calls: the popup freezes of each top level, one shared
 * routed-event observable per event id, and one synthetic mouse pointer used for every injected
 * pointer event. Property ids resolve through AvRegistry.AvaloniaProperties and routed event ids
 * through AvRegistry.RoutedEvents. Value-store frames are read by reflection, and routed-event
 * raises are collected per event-args instance until their route finishes.
 */
using System.Collections;
using System.Reflection;
using Pointer = Avalonia.Input.Pointer;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Diagnostics;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Reactive;
using Avalonia.Rendering.Composition;
using Avalonia.Styling;
using CynoNor.DiagnosticsProtocol;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Visual;
using CynoNor.DiagnosticsSupport.Services;
using ValueStoreDiagnostic = CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnostic;

namespace CynoNor.DiagnosticsSupport.Avalonia.Handlers;

/// <summary>
/// The visual service: acts on the app's elements, named by their object ids, on the UI thread.
/// An id that names no object, or an object of the wrong kind, fails the call. Input is sent as
/// the routed input events the platform would raise, to the element under the point (pointer) or
/// the focused element (keys, text). The composition service snapshots any visual that has a
/// composition visual.
/// </summary>
internal class VisualHandler(RuntimeObjectConverter objectConverter) : IVisualService
{
    /// <summary>
    /// Holds one entry per frozen top level; disposing the entry undoes that freeze.
    /// </summary>
    private readonly Dictionary<TopLevel, IDisposable> _frozenPopups = [];
    /// <summary>
    /// Cached by event id, so every subscriber to one event shares a single class handler.
    /// </summary>
    private readonly Dictionary<int, RoutedEventObservable> _routedEvents = [];
    /// <summary>
    /// A single primary mouse pointer with a free id is created once. Injected presses, moves and
    /// releases therefore all come from the same device.
    /// </summary>
    private readonly Pointer _pointer = new(Pointer.GetNextFreeId(), PointerType.Mouse, true);

    /// <summary>
    /// An object of another type gives null from the as cast, and so an ArgumentException naming
    /// the expected type.
    /// </summary>
    private static T Get<T>(RuntimeObjectId id) where T : class =>
        ClrRegistry.GetObject(id) as T ?? throw new ArgumentException($"Object {id} is not a {typeof(T).Name}.");

    private static AvaloniaProperty GetProperty(MemberId id) =>
        AvRegistry.AvaloniaProperties.TryGet(id, out var property) ? property : throw new ArgumentException($"Unknown property id {id}.");

    /// <summary>
    /// Reports Focus's own result, which is false when the element did not take focus.
    /// </summary>
    public Task<bool> Focus(RuntimeObjectId objectId) => Task.FromResult(Get<InputElement>(objectId).Focus());

    public Task<bool> SetEnabled(RuntimeObjectId objectId, bool isEnabled)
    {
        Get<InputElement>(objectId).IsEnabled = isEnabled;
        return Task.FromResult(true);
    }

    public Task<bool> BringIntoView(RuntimeObjectId objectId)
    {
        Get<Control>(objectId).BringIntoView();
        return Task.FromResult(true);
    }

    /// <summary>
    /// Any kind other than Measure or Arrange falls through to InvalidateVisual.
    /// </summary>
    public Task<bool> Invalidate(RuntimeObjectId objectId, InvalidateElementKind invalidateKind)
    {
        var element = Get<Layoutable>(objectId);
        switch (invalidateKind)
        {
            case InvalidateElementKind.Measure: element.InvalidateMeasure(); break;
            case InvalidateElementKind.Arrange: element.InvalidateArrange(); break;
            default: element.InvalidateVisual(); break;
        }
        return Task.FromResult(true);
    }

    /// <summary>
    /// While frozen, the top level's popups, open now or opened later, do not close when the
    /// pointer or the focus leaves them (light dismiss is held off above their own setting).
    /// </summary>
    public Task<bool> SetPopupsFreeze(RuntimeObjectId topLevelId, bool isEnabled)
    {
        var topLevel = Get<TopLevel>(topLevelId);
        // An existing freeze is always undone first. Enabling twice therefore does not stack
        // holds, and disabling simply ends the freeze.
        if (_frozenPopups.Remove(topLevel, out var frozen))
            frozen.Dispose();
        if (!isEnabled)
            return Task.FromResult(true);

        // Hold sets light dismiss off at Animation priority. The disposable it returns removes
        // that value; Empty stands in when SetValue returns null.
        var holds = topLevel.OpenedPopups.Select(Hold).ToList();
        // The IsOpen change is watched for every Popup in the app, so the filter keeps only popups
        // that open under this top level.
        var opened = Popup.IsOpenProperty.Changed.Subscribe(new AnonymousObserver<AvaloniaPropertyChangedEventArgs<bool>>(e =>
        {
            if (e.NewValue.Value && e.Sender is Popup popup && TopLevel.GetTopLevel(popup) == topLevel)
                holds.Add(Hold(popup));
        }));
        // The stored disposable stops the watch and releases every hold, including holds added
        // after this point, because the list is captured.
        _frozenPopups[topLevel] = DiagnosticsProtocol.Disposable.Create(() =>
        {
            opened.Dispose();
            holds.ForEach(h => h.Dispose());
        });
        return Task.FromResult(true);

        static IDisposable Hold(Popup popup) =>
            popup.SetValue(Popup.IsLightDismissEnabledProperty, false, BindingPriority.Animation) ?? DiagnosticsProtocol.Disposable.Empty;
    }

    public Task<VisualCapabilities> GetVisualCapabilities(RuntimeObjectId objectId)
    {
        var target = ClrRegistry.GetObject(objectId);
        var pseudoClasses = new List<string>();
        // Walks from the runtime type down through its base types. Except skips a pseudo-class
        // that a more derived type has already declared.
        for (var type = target.GetType(); type != null; type = type.BaseType)
            foreach (var attribute in type.GetCustomAttributes<PseudoClassesAttribute>(false))
                pseudoClasses.AddRange(attribute.PseudoClasses.Except(pseudoClasses));
        return Task.FromResult(new VisualCapabilities
        {
            SupportsCompositor = target is Visual visual && ElementComposition.GetElementVisual(visual) != null,
            SupportsSelectors = target is StyledElement,
            CanFreezePopups = target is TopLevel,
            IsControl = target is Control,
            AvailablePseudoclasses = pseudoClasses,
            AvailableDebugOverlays = target is TopLevel
                ? RendererDebugOverlays.Fps | RendererDebugOverlays.DirtyRects | RendererDebugOverlays.LayoutTimeGraph | RendererDebugOverlays.RenderTimeGraph
                : RendererDebugOverlays.None,
        });
    }

    /// <summary>
    /// A pseudo-class is named with its colon, such as ":pointerover".
    /// </summary>
    public Task<bool> SetPseudoClass(RuntimeObjectId objectId, string pseudoClass, bool isEnabled)
    {
        // The edit goes through IPseudoClasses rather than the class list's own Add and Remove.
        IPseudoClasses classes = Get<StyledElement>(objectId).Classes;
        if (isEnabled)
            classes.Add(pseudoClass);
        else
            classes.Remove(pseudoClass);
        return Task.FromResult(true);
    }

    public Task<bool> SetRendererDiagnostics(RuntimeObjectId topLevelId, RendererDiagnostics diagnostics)
    {
        // The cast relies on the protocol's overlay flags having the same bit values as Avalonia's
        // RendererDebugOverlays.
        Get<TopLevel>(topLevelId).RendererDiagnostics.DebugOverlays = (global::Avalonia.Rendering.RendererDebugOverlays)diagnostics.DebugOverlays;
        return Task.FromResult(true);
    }

    /// <summary>
    /// Returns a snapshot of every registered routed event. Ids are created for any event the
    /// registry has not keyed yet.
    /// </summary>
    public Task<IReadOnlyCollection<EventDefinition>> GetRoutedEvents() =>
        Task.FromResult<IReadOnlyCollection<EventDefinition>>(RoutedEventRegistry.Instance.GetAllRegistered()
            .Select(e => new EventDefinition(AvRegistry.RoutedEvents.GetOrCreateKey(e), e.Name)
            {
                DeclaringType = e.OwnerType.AsTypeReference(),
                EventArgsType = e.EventArgsType.AsTypeReference(),
                IsRouted = true,
            })
            .ToArray());

    public IObservable<FiredRoutedEvent> RoutedEventRaised(RoutedEventRaisedParams @params)
    {
        // An unknown event id throws before the cache is touched.
        if (!AvRegistry.RoutedEvents.TryGet(@params.EventId, out var routedEvent))
            throw new ArgumentException($"Unknown routed event id {@params.EventId}.");
        // Later calls for the same id return the cached instance. Other fields of the parameters
        // are not read.
        if (!_routedEvents.TryGetValue(@params.EventId, out var observable))
            _routedEvents.Add(@params.EventId, observable = new RoutedEventObservable(routedEvent, @params.EventId));
        return observable;
    }

    /// <summary>
    /// The binding that sets the given property of the object; null when no binding sets it.
    /// </summary>
    public Task<ExpressionDiagnostic> GetExpressionDiagnostic(RuntimeObjectId objectId, MemberId propertyId)
    {
        var target = Get<AvaloniaObject>(objectId);
        var property = GetProperty(propertyId);
        // The default binding mode comes from the property's metadata for the target's own type.
        return Task.FromResult(AvExpressionDiagnostic.FromExpression(
            BindingOperations.GetBindingExpressionBase(target, property), property.GetMetadata(target).DefaultBindingMode, objectConverter)!);
    }

    /// <summary>
    /// The frames of the object's value store (styles, control themes, templates) that set the
    /// given properties, or any property when none is given, with their setters' values and the
    /// bindings or resources that give them.
    /// Avalonia 12 keeps these frames' members out of its reference assemblies: they are read by
    /// name.
    /// </summary>
    public Task<ValueStoreDiagnostic> GetValueStoreDiagnostic(RuntimeObjectId objectId, IReadOnlyCollection<MemberId> propertyIds)
    {
        var target = Get<AvaloniaObject>(objectId);
        // An empty id list gives an empty set, and the filter below reads an empty set as "every
        // property".
        var wanted = propertyIds.Select(GetProperty).ToHashSet();
        var store = target.GetValueStoreDiagnostic();
        var frames = new List<ValueStoreDiagnosticFrame>();
        // AppliedFrames, Values, Property, Value, Type, Priority and IsActive are all read by name
        // through Read.
        foreach (var frame in (IEnumerable)Read(store, "AppliedFrames")!)
        {
            var source = Read(frame, "Source");
            var setters = new Dictionary<MemberId, ValueStoreDiagnosticSetter>();
            foreach (var entry in (IEnumerable)Read(frame, "Values")!)
            {
                var property = (AvaloniaProperty)Read(entry, "Property")!;
                if (wanted.Count == 0 || wanted.Contains(property))
                {
                    var value = Read(entry, "Value");
                    // Setters are keyed by property id, so if a property appears twice in one
                    // frame, its last entry wins.
                    setters[AvRegistry.AvaloniaProperties.GetOrCreateKey(property)] = new ValueStoreDiagnosticSetter(objectConverter.AsRuntimeVariant(value),
                        AvExpressionDiagnostic.FromExtension(value!, property.GetMetadata(target).DefaultBindingMode, objectConverter)!);
                }
            }
            // A frame that sets none of the wanted properties is left out.
            if (setters.Count == 0)
                continue;
            // The frame type is unboxed through Convert.ToInt32 and cast, which relies on matching
            // numbering. Only a Style gives a selector. The source type is a ControlTheme's target
            // type, else the source's runtime type.
            frames.Add(new ValueStoreDiagnosticFrame((ValueStoreDiagnosticFrameType)Convert.ToInt32(Read(frame, "Type")))
            {
                SourceSelector = (source as Style)?.Selector?.ToString(),
                SourceType = ((source as ControlTheme)?.TargetType ?? source?.GetType()).AsTypeReference(),
                Priority = Read(frame, "Priority")?.ToString(),
                IsActive = (bool)Read(frame, "IsActive")!,
                Setters = setters,
            });
        }
        return Task.FromResult(new ValueStoreDiagnostic(objectId) { ValueStoreFrames = frames });
    }

    /// <summary>
    /// Looks for a public instance property on the runtime type first, then on any implemented
    /// interface, which also finds explicitly implemented members. It gives null when neither has
    /// the property.
    /// </summary>
    private static object? Read(object target, string property) =>
        target.GetType().GetProperty(property)?.GetValue(target)
        ?? target.GetType().GetInterfaces().Select(i => i.GetProperty(property)).FirstOrDefault(p => p != null)?.GetValue(target);

    /// <summary>
    /// Keys and text go to the focused element when the target is a top level; pointer events go
    /// to the element under the point, which is given relative to the target element (in device
    /// independent pixels or percent of its size) or to its top level.
    /// </summary>
    public Task<InputEventResponse> SendInputEvent(RuntimeObjectId objectId, InputEvent inputEvent)
    {
        // The element must be a Visual shown in a top level, or the call throws.
        var element = Get<Visual>(objectId);
        var topLevel = TopLevel.GetTopLevel(element) ?? throw new InvalidOperationException("The element is not shown in a top level.");
        // For a top level, key input goes to its focused element when that element is Interactive,
        // else to the top level. Any other element gets key input itself.
        var keyTarget = element is TopLevel ? topLevel.FocusManager?.GetFocusedElement() as Interactive ?? topLevel : (Interactive)element;
        // Only the keyboard bits become KeyModifiers, while rawModifiers keeps every bit,
        // including mouse buttons, for the pointer properties.
        var modifiers = (KeyModifiers)(inputEvent.Modifiers & InputEventModifiers.KeyboardMask);
        var rawModifiers = (RawInputModifiers)inputEvent.Modifiers;
        var timestamp = (ulong)Environment.TickCount64;

        (Interactive Target, RoutedEventArgs Args) input = inputEvent switch
        {
            KeyInputDownEvent down => (keyTarget, Key(InputElement.KeyDownEvent, down.PhysicalKey)),
            KeyInputUpEvent up => (keyTarget, Key(InputElement.KeyUpEvent, up.PhysicalKey)),
            TextInputInputEvent text => (keyTarget, new TextInputEventArgs { RoutedEvent = InputElement.TextInputEvent, Text = text.Text }),
            PointerMovedInputEvent moved => PointerInput(moved.X, moved.Y, moved.Relativity, (target, point) =>
                new PointerEventArgs(InputElement.PointerMovedEvent, target, _pointer, topLevel, point, timestamp,
                    new PointerPointProperties(rawModifiers, PointerUpdateKind.Other), modifiers)),
            PointerPressedInputEvent pressed => PointerInput(pressed.X, pressed.Y, pressed.Relativity, (target, point) =>
                new PointerPressedEventArgs(target, _pointer, topLevel, point, timestamp,
                    new PointerPointProperties(rawModifiers | ButtonModifier(pressed.Button), UpdateKind(pressed.Button, true)), modifiers, 1)),
            PointerReleasedInputEvent released => PointerInput(released.X, released.Y, released.Relativity, (target, point) =>
                new PointerReleasedEventArgs(target, _pointer, topLevel, point, timestamp,
                    new PointerPointProperties(rawModifiers & ~ButtonModifier(released.Button), UpdateKind(released.Button, false)), modifiers,
                    released.Button switch { InputEventButton.Right => MouseButton.Right, InputEventButton.Middle => MouseButton.Middle, InputEventButton.Left => MouseButton.Left, _ => MouseButton.None })),
            ScrollInputEvent scroll => PointerInput(scroll.X, scroll.Y, scroll.Relativity, (target, point) =>
                new PointerWheelEventArgs(target, _pointer, topLevel, point, timestamp,
                    new PointerPointProperties(rawModifiers, PointerUpdateKind.Other), modifiers, new Vector(scroll.DeltaX, scroll.DeltaY))),
            _ => throw new ArgumentException($"Unknown input event {inputEvent.GetType().Name}."),
        };
        // The args are raised straight on the target, and the response reports whether any handler
        // marked them handled.
        input.Target.RaiseEvent(input.Args);
        return Task.FromResult(new InputEventResponse(input.Args.Handled));

        KeyEventArgs Key(RoutedEvent routedEvent, string physicalKey)
        {
            // The name is parsed case-insensitively, and an unknown name throws. Key and KeySymbol
            // follow a QWERTY layout, and the symbol is shifted when Shift is held.
            var key = Enum.Parse<PhysicalKey>(physicalKey, true);
            return new KeyEventArgs
            {
                RoutedEvent = routedEvent,
                Key = key.ToQwertyKey(),
                PhysicalKey = key,
                KeyModifiers = modifiers,
                KeySymbol = key.ToQwertyKeySymbol(modifiers.HasFlag(KeyModifiers.Shift)),
            };
        }

        (Interactive, RoutedEventArgs) PointerInput(double x, double y, PositionRelativity relativity, Func<Interactive, Point, RoutedEventArgs> create)
        {
            // ToRoot takes the point as is. In percent mode, x=50, y=25 on a 200×80 element gives
            // (100, 20), which is then moved into top-level space. Otherwise the point is in units
            // relative to the element. An untranslatable point throws.
            var point = relativity switch
            {
                PositionRelativity.ToRoot => new Point(x, y),
                PositionRelativity.ToElementPercent => element.TranslatePoint(new Point(x / 100 * element.Bounds.Width, y / 100 * element.Bounds.Height), topLevel),
                _ => element.TranslatePoint(new Point(x, y), topLevel),
            } ?? throw new InvalidOperationException("The element's position in its top level is not known.");
            // When nothing Interactive is under the point, the top level receives the event.
            var target = topLevel.InputHitTest(point) as Interactive ?? topLevel;
            return (target, create(target, point));
        }

        // A press adds the button's bit and a release removes it. A left release with
        // LeftMouseButton and Shift held leaves only Shift.
        static RawInputModifiers ButtonModifier(InputEventButton button) => button switch
        {
            InputEventButton.Left => RawInputModifiers.LeftMouseButton,
            InputEventButton.Right => RawInputModifiers.RightMouseButton,
            InputEventButton.Middle => RawInputModifiers.MiddleMouseButton,
            _ => RawInputModifiers.None,
        };

        static PointerUpdateKind UpdateKind(InputEventButton button, bool pressed) => button switch
        {
            InputEventButton.Left => pressed ? PointerUpdateKind.LeftButtonPressed : PointerUpdateKind.LeftButtonReleased,
            InputEventButton.Right => pressed ? PointerUpdateKind.RightButtonPressed : PointerUpdateKind.RightButtonReleased,
            InputEventButton.Middle => pressed ? PointerUpdateKind.MiddleButtonPressed : PointerUpdateKind.MiddleButtonReleased,
            _ => PointerUpdateKind.Other,
        };
    }

    /// <summary>
    /// The raises of one routed event while the tools watch it: each raise is reported when its
    /// route ends, with the elements it passed through in order (a class handler on every element
    /// sees it, handled or not).
    /// </summary>
    private sealed class RoutedEventObservable(RoutedEvent routedEvent, int eventId) : ObserversList<FiredRoutedEvent>
    {
        /// <summary>
        /// Reference equality keeps two raises with equal args separate.
        /// </summary>
        private readonly Dictionary<RoutedEventArgs, List<RoutedEventChainLink>> _routes = new(ReferenceEqualityComparer.Instance);
        private IDisposable? _handler;
        private IDisposable? _finished;

        protected override void OnFirstSubscribed()
        {
            // Registered on object with handled events included, so every element on the route
            // reports each raise, even after it is handled.
            _handler = routedEvent.AddClassHandler(typeof(object), OnRaised,
                RoutingStrategies.Direct | RoutingStrategies.Tunnel | RoutingStrategies.Bubble, true);
            _finished = routedEvent.RouteFinished.Subscribe(new AnonymousObserver<RoutedEventArgs>(OnFinished));
        }

        /// <summary>
        /// Clears any routes still in progress, so no chain outlives the last subscriber.
        /// </summary>
        protected override void OnLastUnsubscribed()
        {
            _handler?.Dispose();
            _finished?.Dispose();
            _routes.Clear();
        }

        /// <summary>
        /// The first step of a raise creates its chain. Each later step appends the sender with the
        /// Handled state at that moment.
        /// </summary>
        private void OnRaised(object? sender, RoutedEventArgs e)
        {
            if (!_routes.TryGetValue(e, out var chain))
                _routes.Add(e, chain = []);
            chain.Add(new RoutedEventChainLink(ClrRegistry.AsObjectReference(sender!)) { Handled = e.Handled, Route = e.Route.ToString() });
        }

        /// <summary>
        /// When the args never reached the class handler, no chain exists and the report carries an
        /// empty chain. The source link shows the Handled state at the end of the route.
        /// </summary>
        private void OnFinished(RoutedEventArgs e)
        {
            _routes.Remove(e, out var chain);
            OnNext(new FiredRoutedEvent(eventId, DateTime.Now)
            {
                FormattedArguments = e.GetType().Name,
                Source = new RoutedEventChainLink(ClrRegistry.AsObjectReference(e.Source!)) { Handled = e.Handled, Route = e.Route.ToString() },
                Chain = chain ?? [],
                Handled = e.Handled,
            });
        }
    }
}
