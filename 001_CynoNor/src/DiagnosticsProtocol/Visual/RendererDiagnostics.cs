using System.Runtime.Versioning;
using Avalonia;
using CynoNor.DiagnosticsProtocol.Visual;
using CynoNor.DiagnosticsProtocol.Visual.Lookup;
using CynoNor.DiagnosticsProtocol.Visual.Media;

namespace CynoNor.DiagnosticsProtocol.Visual;

/// <summary>
/// Renderer overlay settings of the inspected app, as sent to the inspection tool.
/// </summary>
internal record RendererDiagnostics
{
	public RendererDebugOverlays DebugOverlays { get; init; }
}
