/*
 * Profiler contract exposing three observable streams: pushed metric instruments, plus metric and
 * activity frames shaped by a request.
 */
using CynoNor.DiagnosticsProtocol.Protocol;

namespace CynoNor.DiagnosticsProtocol.Profiler;

internal interface IPerformanceService {
    /// <summary>
    /// Unlike the two listeners below, this stream takes no request.
    /// </summary>
    IObservable<PerformanceMetricInstrument> InstrumentPushed();
    IObservable<PerformanceMetricsFrame> MetricsListener(PerformanceMetricsRequest request);
    IObservable<PerformanceActivityFrame> ActivityListener(PerformanceActivityRequest request);
}
