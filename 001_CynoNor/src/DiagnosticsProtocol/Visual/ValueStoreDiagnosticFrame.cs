/*
 * Describes one value-store frame: its kind, an optional source selector, source type and priority
 * text, whether it is active, and its setters keyed by member id. Activity and setters are
 * required at initialization.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.Versioning;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Diagnostics;
using Avalonia.Media.Transformation;
using CynoNor.DiagnosticsProtocol.Runtime;

namespace CynoNor.DiagnosticsProtocol.Visual;

internal record ValueStoreDiagnosticFrame(ValueStoreDiagnosticFrameType FrameType)
{
	public string? SourceSelector { get; init; }
	public TypeReference? SourceType { get; init; }
	public string? Priority { get; init; }
	public required bool IsActive { get; init; }
	public required IReadOnlyDictionary<MemberId, ValueStoreDiagnosticSetter> Setters { get; init; }
}
