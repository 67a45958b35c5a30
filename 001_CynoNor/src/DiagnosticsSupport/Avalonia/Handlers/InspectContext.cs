/*
 * Bundles inspect parameters with an Avalonia element tree as one immutable value.
 */
#pragma warning disable SA1200
using CynoNor.DiagnosticsProtocol.Tree;

namespace CynoNor.DiagnosticsSupport.Avalonia.Handlers;

/// <summary>
/// Being a record, two instances are equal when both Params and Tree are equal.
/// </summary>
record InspectContext(InspectParams Params, AvaloniaElementTree Tree);
