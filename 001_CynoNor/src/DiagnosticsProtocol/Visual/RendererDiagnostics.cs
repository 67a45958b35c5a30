/*
 * Record holding the renderer's debug overlay value, fixed once initialization ends.
 */
using System.Runtime.Versioning;
using Avalonia;
using CynoNor.DiagnosticsProtocol.Visual;

namespace CynoNor.DiagnosticsProtocol.Visual;

internal record RendererDiagnostics
{
	public RendererDebugOverlays DebugOverlays { get; init; }
}
