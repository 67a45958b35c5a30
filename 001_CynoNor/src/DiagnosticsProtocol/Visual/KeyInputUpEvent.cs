/*
 * Same shape as KeyInputDownEvent but a separate record type, so record equality never treats the
 * two as equal.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace CynoNor.DiagnosticsProtocol.Visual;

internal record KeyInputUpEvent(
	string PhysicalKey,
	InputEventModifiers Modifiers) : InputEvent(Modifiers);
