/*
 * Record pairing a runtime object id with its list of value-store frames. The frames are required,
 * so they must be supplied at initialization.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.Versioning;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Diagnostics;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Visual;

namespace CynoNor.DiagnosticsProtocol.Visual;

internal record ValueStoreDiagnostic(RuntimeObjectId ObjectId)
{
	public required IReadOnlyList<ValueStoreDiagnosticFrame> ValueStoreFrames { get; init; }
}
