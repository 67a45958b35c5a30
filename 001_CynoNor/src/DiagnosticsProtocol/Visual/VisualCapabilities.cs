/*
 * Init-only record of feature switches: compositor and selector support, popup freezing, whether
 * the visual is a control, its pseudoclasses, and the debug overlays on offer.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Runtime.Versioning;
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Visual;

namespace CynoNor.DiagnosticsProtocol.Visual;

internal record VisualCapabilities
{
	public bool SupportsCompositor { get; init; }

	public bool SupportsSelectors { get; init; }

	public bool CanFreezePopups { get; init; }

	public bool IsControl { get; init; }
	/// <summary>
	/// This property has no initializer, so it stays null unless it is set.
	/// </summary>
	public IReadOnlyList<string> AvailablePseudoclasses { get; init; }
	public RendererDebugOverlays AvailableDebugOverlays { get; init; }
}
