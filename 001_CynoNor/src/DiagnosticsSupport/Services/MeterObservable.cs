/*
 * Reports every instrument published in the process to subscribers as a
 * PerformanceMetricInstrument, and owns the id registry that MeterInstrumentObservable uses to
 * find instruments again. A MeterListener exists only while there are subscribers. Its
 * InstrumentPublished callback assigns an int id, reads the instrument's metadata and pushes it
 * with OnNext. GetInstrumentType maps the concrete instrument classes to the protocol's kinds.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.Metrics;
using System.Reflection;
using CynoNor.DiagnosticsProtocol;
using CynoNor.DiagnosticsProtocol.Profiler;

namespace CynoNor.DiagnosticsSupport.Services;

internal class MeterObservable : ObserversList<PerformanceMetricInstrument>
{
    /// <summary>
    /// The int ids handed out here are what a later PerformanceMetricsRequest.InstrumentId names.
    /// </summary>
    internal static readonly WeakObjectRegistry<int, Instrument> Instruments = new(static i => i);

    private MeterListener? _listener;

    protected override void OnFirstSubscribed()
    {
        _listener = new MeterListener
        {
            InstrumentPublished = InstrumentPublished,
        };
        _listener.Start();

        base.OnFirstSubscribed();
    }

    protected override void OnLastUnsubscribed()
    {
        _listener?.Dispose();
        _listener = null;

        base.OnLastUnsubscribed();
    }

    /// <summary>
    /// This listener never enables measurement events; it only announces instruments.
    /// </summary>
    private void InstrumentPublished(Instrument instrument, MeterListener listener)
    {
        var instrumentId = Instruments.GetOrCreateKey(instrument);
        var name = instrument.Name;
        var description = instrument.Description;
        var meterName = instrument.Meter.Name;
        var unit = instrument.Unit;
        // Takes the measurement type T, so Counter<long> yields long, and isDecimal is false.
        var genericType = instrument.GetType().GetGenericArguments()[0];
        // Only floating-point and decimal measurement types are flagged as decimal, i.e.
        // fractional.
        var isDecimal = Type.GetTypeCode(genericType) is TypeCode.Single or TypeCode.Double or TypeCode.Decimal;
        var type = GetInstrumentType(instrument);

        OnNext(
            new PerformanceMetricInstrument(instrumentId, name, description, meterName, unit, isDecimal, type)
        );
    }

    /// <summary>
    /// Only the seven numeric types are matched; any other type, or another instrument class, maps
    /// to Unknown. ObservableCounter&lt;double&gt; maps to Counter, and because it is observable
    /// MeterInstrumentObservable stores its values as reported instead of summing them.
    /// </summary>
    internal static PerformanceMetricInstrumentType GetInstrumentType(Instrument instrument)
    {
        return instrument switch
        {
            Counter<byte> or Counter<int> or Counter<short> or Counter<long> or Counter<float> or Counter<double> or Counter<decimal> or
                ObservableCounter<byte> or ObservableCounter<int> or ObservableCounter<short> or ObservableCounter<long> or ObservableCounter<float> or ObservableCounter<double> or ObservableCounter<decimal> => PerformanceMetricInstrumentType.Counter,

            UpDownCounter<byte> or UpDownCounter<int> or UpDownCounter<short> or UpDownCounter<long> or UpDownCounter<float> or UpDownCounter<double> or UpDownCounter<decimal> or
                ObservableUpDownCounter<byte> or ObservableUpDownCounter<int> or ObservableUpDownCounter<short> or ObservableUpDownCounter<long> or ObservableUpDownCounter<float> or ObservableUpDownCounter<double> or ObservableUpDownCounter<decimal> => PerformanceMetricInstrumentType.UpDownCounter,

            Histogram<byte> or Histogram<int> or Histogram<short> or Histogram<long> or Histogram<float> or Histogram<double> or Histogram<decimal> => PerformanceMetricInstrumentType.Histogram,

            ObservableGauge<byte> or ObservableGauge<int> or ObservableGauge<short> or ObservableGauge<long> or ObservableGauge<float> or ObservableGauge<double> or ObservableGauge<decimal> => PerformanceMetricInstrumentType.Gauge,

            _ => PerformanceMetricInstrumentType.Unknown
        };
    }
}
