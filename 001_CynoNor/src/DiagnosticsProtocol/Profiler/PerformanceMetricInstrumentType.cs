/*
 * Kinds of metric instrument a profiler reports; Unknown is the zero default value.
 */
namespace CynoNor.DiagnosticsProtocol.Profiler;

internal enum PerformanceMetricInstrumentType {
    Unknown,
    Histogram,
    Counter,
    UpDownCounter,
    Gauge
}
