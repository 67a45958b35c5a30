/*
 * Pairs a PhysicalKey string with Modifiers, which are passed on to the InputEvent base
 * constructor.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace CynoNor.DiagnosticsProtocol.Visual;

internal record KeyInputDownEvent(
	string PhysicalKey,
	InputEventModifiers Modifiers) : InputEvent(Modifiers);
