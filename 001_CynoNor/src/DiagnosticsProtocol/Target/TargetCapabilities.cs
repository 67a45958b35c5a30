#nullable enable
using System.Collections.Generic;

namespace CynoNor.DiagnosticsProtocol.Target;

/// <summary>
/// The capabilities of the diagnostic target.
/// </summary>
internal record TargetCapabilities
{
    /// <summary>
    /// Keyed by service name. Each value lists the strings reported for that service.
    /// </summary>
    public required IReadOnlyDictionary<string, IReadOnlyList<string>> Services { get; init; }
}
