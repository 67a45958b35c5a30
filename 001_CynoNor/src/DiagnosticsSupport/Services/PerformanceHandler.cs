/*
 * Implements the performance service by passing each call to one of three observables that are
 * created once per handler, so all callers share the same listeners.
 */
using System;
using CynoNor.DiagnosticsProtocol.Profiler;

namespace CynoNor.DiagnosticsSupport.Services;

internal class PerformanceHandler : IPerformanceService
{
    private readonly MeterObservable _meterObservable;
    private readonly MeterInstrumentObservable _instrumentObservable;
    private readonly ActivityObservable _activityObservable;

    public PerformanceHandler(RuntimeObjectConverter objectConverter)
    {
        _meterObservable = new MeterObservable();
        _instrumentObservable = new MeterInstrumentObservable();
        _activityObservable = new ActivityObservable(objectConverter);
    }

    public IObservable<PerformanceMetricInstrument> InstrumentPushed() => _meterObservable;

    /// <summary>
    /// The request's InstrumentId is matched against the ids announced by InstrumentPushed, and an
    /// unknown id yields no frames.
    /// </summary>
    public IObservable<PerformanceMetricsFrame> MetricsListener(PerformanceMetricsRequest request) => _instrumentObservable.Get(request);

    public IObservable<PerformanceActivityFrame> ActivityListener(PerformanceActivityRequest request) => _activityObservable.Get(request);
}
