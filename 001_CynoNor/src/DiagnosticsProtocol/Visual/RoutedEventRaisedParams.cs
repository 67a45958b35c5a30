/*
 * Positional record holding a single integer, EventId; equality compares only that value.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace CynoNor.DiagnosticsProtocol.Visual;

internal record RoutedEventRaisedParams(
	int EventId);
