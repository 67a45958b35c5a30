/*
 * Holds one metric sample, a millisecond timestamp paired with its value.
 */
using System.Collections.Concurrent;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Microsoft.IO;

namespace CynoNor.DiagnosticsProtocol.Profiler
{
    /// <summary>
    /// Record struct, so samples with equal fields compare equal.
    /// </summary>
    record struct PerformanceMetricValue(uint TimeStampMs, double Value);
}
