using System;
using System.Diagnostics.Metrics;

namespace CynoNor.DiagnosticsProtocol.Profiler;

/// <summary>
/// Information about a meter instrument.
/// </summary>
internal record PerformanceMetricInstrument(
    int Id,
    string Name,
    string Description,
    // Meter name
    string Meter,
    string? Unit,
    bool IsDecimal,
    PerformanceMetricInstrumentType Type);
