/*
 * Remote diagnostics service acting on live objects by RuntimeObjectId: focus, enable, bring into
 * view, invalidate, pseudo-classes, popup freezing, renderer overlays, expression and value-store
 * inspection, synthetic input, and a stream of raised routed events. The enums below carry the
 * option values these calls and their results use.
 */
using CynoNor.DiagnosticsProtocol.Runtime;
using CoreRPC.CodeGen;

namespace CynoNor.DiagnosticsProtocol.Visual;

internal interface IVisualService
{
    Task<bool> Focus(RuntimeObjectId objectId);
    Task<bool> SetEnabled(RuntimeObjectId objectId, bool isEnabled);
    Task<bool> BringIntoView(RuntimeObjectId objectId);
    Task<bool> Invalidate(RuntimeObjectId objectId, InvalidateElementKind invalidateKind);
    Task<bool> SetPopupsFreeze(RuntimeObjectId topLevelId, bool isEnabled);
    Task<VisualCapabilities> GetVisualCapabilities(RuntimeObjectId objectId);
    Task<bool> SetPseudoClass(RuntimeObjectId objectId, string pseudoClass, bool isEnabled);
    Task<bool> SetRendererDiagnostics(RuntimeObjectId topLevelId, RendererDiagnostics diagnostics);
    Task<IReadOnlyCollection<EventDefinition>> GetRoutedEvents();
    IObservable<FiredRoutedEvent> RoutedEventRaised(RoutedEventRaisedParams @params);
    Task<ExpressionDiagnostic> GetExpressionDiagnostic(RuntimeObjectId objectId, MemberId propertyId);
    Task<ValueStoreDiagnostic> GetValueStoreDiagnostic(RuntimeObjectId objectId, IReadOnlyCollection<MemberId> propertyIds);
    Task<InputEventResponse> SendInputEvent(RuntimeObjectId objectId, InputEvent inputEvent);
}

/// <summary>
/// Every value is set explicitly, so members can be reordered without changing their numbers.
/// </summary>
internal enum AvaloniaSelectorType
{
    Child = 0,
    Descendant = 1,
    Nesting = 2,
    Not = 3,
    NthChild = 4,
    NthLastChild = 5,
    Or = 6,
    PropertyEquals = 7,
    Template = 8,
    TypeNameAndClass = 9,
    ConcreteTypeNameAndClass = 10,
}

/// <summary>
/// Starts at 1, so the default value 0 matches no member.
/// </summary>
internal enum PositionRelativity
{
    ToElement = 1,
    ToRoot = 2,
    ToElementPercent = 3,
}

internal enum InvalidateElementKind
{
    Measure = 1,
    Arrange = 2,
    Visual = 3,
}

/// <summary>
/// Unknown is 0, so an unset value reads as Unknown.
/// </summary>
internal enum ValueStoreDiagnosticFrameType
{
    Unknown = 0,
    Local = 1,
    Theme = 2,
    Style = 3,
    Template = 4,
    Default = 5,
}

/// <summary>
/// One bit per overlay, combined freely; for example Fps | DirtyRects gives 3.
/// </summary>
[Flags]
internal enum RendererDebugOverlays
{
    None = 0,
    Fps = 1 << 0,
    DirtyRects = 1 << 1,
    LayoutTimeGraph = 1 << 2,
    RenderTimeGraph = 1 << 3,
}

internal enum InputEventButton
{
    None = 0,
    Left = 1,
    Right = 2,
    Middle = 3,
}

/// <summary>
/// Bits 0 to 3 are keyboard keys, 4 to 8 mouse buttons, 9 to 11 pen states. KeyboardMask is 15, so
/// Control | LeftMouseButton (2 | 16 = 18) masked with it leaves 2.
/// </summary>
[Flags]
internal enum InputEventModifiers
{
    None = 0,
    Alt = 1 << 0,
    Control = 1 << 1,
    Shift = 1 << 2,
    Meta = 1 << 3,

    // Mouse buttons
    LeftMouseButton = 1 << 4,
    RightMouseButton = 1 << 5,
    MiddleMouseButton = 1 << 6,
    XButton1MouseButton = 1 << 7,
    XButton2MouseButton = 1 << 8,

    // Ranges
    KeyboardMask = Alt | Control | Shift | Meta,

    // Pen
    PenInverted = 1 << 9,
    PenEraser = 1 << 10,
    PenBarrelButton = 1 << 11,
}
