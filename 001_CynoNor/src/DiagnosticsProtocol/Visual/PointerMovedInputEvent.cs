/*
 * Pointer-move event carrying a position, how it is measured, and modifier keys.
 */
namespace CynoNor.DiagnosticsProtocol.Visual;

/// <summary>
/// Modifiers is forwarded to the InputEvent base record.
/// </summary>
internal record PointerMovedInputEvent (
    double X,
    double Y,
    PositionRelativity Relativity,
    InputEventModifiers Modifiers
) : InputEvent(Modifiers);
