/*
 * Positional records for pointer press, release and scroll input, each carrying coordinates, their
 * relativity, and modifiers passed on to the InputEvent base record.
 */
namespace CynoNor.DiagnosticsProtocol.Visual
{
    record PointerPressedInputEvent(InputEventButton Button, double X, double Y, PositionRelativity Relativity, InputEventModifiers Modifiers) : InputEvent(Modifiers);

    record PointerReleasedInputEvent(InputEventButton Button, double X, double Y, PositionRelativity Relativity, InputEventModifiers Modifiers) : InputEvent(Modifiers);

    /// <summary>
    /// Scroll carries both a delta pair and a position, but no button.
    /// </summary>
    record ScrollInputEvent(double DeltaX, double DeltaY, double X, double Y, PositionRelativity Relativity, InputEventModifiers Modifiers) : InputEvent(Modifiers);
}
