/*
 * Positional record with one boolean, Handled; two instances are equal when their flags match.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace CynoNor.DiagnosticsProtocol.Visual;

internal record InputEventResponse(
	bool Handled);
