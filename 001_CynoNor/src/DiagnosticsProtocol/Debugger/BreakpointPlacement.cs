/*
 * Defines the abstract base for breakpoint placements, which System.Text.Json reads and writes
 * polymorphically.
 */
using System.Text.Json.Serialization;

namespace CynoNor.DiagnosticsProtocol.Debugger;

/// <summary>
/// The JSON "kind" property's value, "property" or "event", selects which placement subtype is
/// used.
/// </summary>
[JsonPolymorphic(TypeDiscriminatorPropertyName = "kind")]
[JsonDerivedType(typeof(PropertyBreakpointPlacement), "property")]
[JsonDerivedType(typeof(EventBreakpointPlacement), "event")]
internal abstract record BreakpointPlacement;
