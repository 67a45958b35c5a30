/*
 * Carries a Text string plus Modifiers, and hands the Modifiers to the InputEvent base
 * constructor.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace CynoNor.DiagnosticsProtocol.Visual;

internal record TextInputInputEvent(
	string Text,
	InputEventModifiers Modifiers) : InputEvent(Modifiers);
