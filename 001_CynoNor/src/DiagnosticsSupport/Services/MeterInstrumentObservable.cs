/*
 * Streams measurements from System.Diagnostics.Metrics instruments to subscribers, grouped by the
 * instrument id in each request. Subscribing with an id looks the instrument up in
 * MeterObservable.Instruments, creates or reuses one shared state that buffers its measurements,
 * and enables the listener for it. OnMeasurement appends each value to that buffer under the
 * state's lock. A periodic timer drains every buffer and sends one frame per instrument to all of
 * its observers, while a second timer polls observable instruments. The listener is created in
 * OnFirstSubscribed, and OnLastUnsubscribed disposes it together with both timers and all states.
 */
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Metrics;
using System.Threading;
using CynoNor.DiagnosticsProtocol;
using CynoNor.DiagnosticsProtocol.Profiler;

namespace CynoNor.DiagnosticsSupport.Services;

internal class MeterInstrumentObservable :
    ObserversList<PerformanceMetricsFrame, PerformanceMetricsRequest>
{
    /// <summary>
    /// One entry per subscribed instrument id, shared by every subscription with that id; the value
    /// is null when the id was not found in the registry.
    /// </summary>
    private readonly ConcurrentDictionary<int, InstrumentState> _instrumentStates = new();

    /// <summary>
    /// Drains the buffers of all instruments; its period comes from whichever subscription created
    /// it, and later subscriptions reuse it.
    /// </summary>
    private Timer? _timer;
    private Timer? _observableTimer;
    private MeterListener? _listener;

    /// <summary>
    /// One callback per numeric type, because the listener dispatches by measurement type;
    /// measurements of any other type are not delivered.
    /// </summary>
    protected override void OnFirstSubscribed()
    {
        _listener = new MeterListener();
        _listener.SetMeasurementEventCallback<byte>(OnMeasurement);
        _listener.SetMeasurementEventCallback<int>(OnMeasurement);
        _listener.SetMeasurementEventCallback<long>(OnMeasurement);
        _listener.SetMeasurementEventCallback<short>(OnMeasurement);
        _listener.SetMeasurementEventCallback<decimal>(OnMeasurement);
        _listener.SetMeasurementEventCallback<float>(OnMeasurement);
        _listener.SetMeasurementEventCallback<double>(OnMeasurement);

        _listener.Start();

        base.OnFirstSubscribed();
    }

    protected override void OnLastUnsubscribed()
    {
        _timer?.Dispose();
        _timer = null;

        _observableTimer?.Dispose();
        _observableTimer = null;

        _listener?.Dispose();
        _listener = null;

        // Dropping the states means a later first subscription starts with fresh timestamps and
        // counter totals.
        _instrumentStates.Clear();

        base.OnLastUnsubscribed();
    }

    protected override void OnSubscribed(ObserversListPerParam observers)
    {
        // Requests without an InstrumentId are only passed to the base list and receive no frames.
        if (observers.Param.InstrumentId is { } instrumentId)
        {
            // An unknown id stores a null entry, which OnUnsubscribed removes.
            var state = _instrumentStates.GetOrAdd(instrumentId, id =>
            {
                if (!MeterObservable.Instruments.TryGet(id, out var instrument))
                    return null;

                return new InstrumentState(instrument, MeterObservable.GetInstrumentType(instrument));
            });

            if (state is not null)
            {
                // Counts subscriptions to this instrument; OnUnsubscribed disables the
                // instrument's events once the count drops back to 0.
                Interlocked.Increment(ref state.Subscribers);

                // enable listening
                _listener!.EnableMeasurementEvents(state.Instrument, state);

                // create timer
                _timer ??= new Timer(OnTimerCallback, null, observers.Param.FrameInterval, observers.Param.FrameInterval);

                // create observable timer, if needed
                if (_observableTimer is null && state.Instrument.IsObservable)
                    _observableTimer = new Timer(OnObservableTimerCallback, _listener, observers.Param.ObservablePullInterval, observers.Param.ObservablePullInterval);
            }
        }

        base.OnSubscribed(observers);
    }

    protected override void OnUnsubscribed(ObserversListPerParam observers)
    {
        if (observers.Param.InstrumentId is { } instrumentId)
        {
            if (_instrumentStates.TryGetValue(instrumentId, out var state))
            {
                // Events are disabled only by the call whose decrement reaches 0 and that also
                // wins the removal.
                if (state is null)
                    _instrumentStates.TryRemove(instrumentId, out _);
                else if (Interlocked.Decrement(ref state.Subscribers) == 0 && _instrumentStates.TryRemove(instrumentId, out _))
                    _listener?.DisableMeasurementEvents(state.Instrument);
            }
        }

        base.OnUnsubscribed(observers);
    }

    private static void OnObservableTimerCallback(object? state) => ((MeterListener?)state)?.RecordObservableInstruments();

    private void OnTimerCallback(object? timerState)
    {
        var now = DateTime.Now;
        var count = Count;
        // The rented array can be longer than count and may hold old entries, so it is cleared,
        // only the first count slots are read, and null slots are skipped.
        var parameters = ArrayPool<ObserversListPerParam>.Shared.Rent(count);
        try
        {
            Array.Clear(parameters, 0, parameters.Length);
            try
            {
                CopyTo(parameters, 0);
            }
            catch (ArgumentException)
            {
                // the list grew since Count was read; try again on the next tick
                return;
            }

            foreach (var parameter in parameters.AsSpan(0, count))
            {
                if (parameter is not null
                    && parameter.Param.InstrumentId is { } instrumentId
                    && _instrumentStates.TryGetValue(instrumentId, out var state)
                    && state is not null)
                {
                    PerformanceMetricValue[]? metrics;
                    ArraySegment<PerformanceMetricValue> metricsSegment;
                    // Copying and clearing under the lock means measurements recorded while the
                    // frame is being sent go into the next frame.
                    lock (state.SyncRoot)
                    {
                        // Instruments with no new measurements since the last tick get no frame.
                        if (state.CurrentMeasurements.Count == 0)
                            continue;

                        metrics = ArrayPool<PerformanceMetricValue>.Shared.Rent(state.CurrentMeasurements.Count);
                        // The segment limits the frame to the real count, since the rented array
                        // may be longer.
                        metricsSegment = new ArraySegment<PerformanceMetricValue>(metrics, 0, state.CurrentMeasurements.Count);

                        state.CurrentMeasurements.CopyTo(metrics);
                        state.CurrentMeasurements.Clear();
                    }

                    var observerCount = parameter.Count;
                    var observers = ArrayPool<IObserver<PerformanceMetricsFrame>>.Shared.Rent(observerCount);
                    try
                    {
                        Array.Clear(observers, 0, observers.Length);
                        try
                        {
                            parameter.CopyTo(observers, 0);
                        }
                        catch (ArgumentException)
                        {
                            // the group grew since Count was read; try again on the next tick
                            continue;
                        }

                        // The metrics array goes back to the pool once every OnNext call has
                        // returned, so frame.Metrics is only valid during OnNext.
                        var frame = new PerformanceMetricsFrame
                        {
                            MeasuredFrom = state.MeasuredFrom,
                            TimeStamp = now,
                            Metrics = metricsSegment,
                            InstrumentName = state.Instrument.Name,
                        };

                        foreach (var observer in observers.AsSpan(0, observerCount))
                            observer?.OnNext(frame);
                    }
                    finally
                    {
                        ArrayPool<IObserver<PerformanceMetricsFrame>>.Shared.Return(observers);
                        ArrayPool<PerformanceMetricValue>.Shared.Return(metrics);
                    }
                }
            }
        }
        finally
        {
            ArrayPool<ObserversListPerParam>.Shared.Return(parameters);
        }
    }

    /// <summary>
    /// Runs on the thread that records the measurement. For non-observable counters and up-down
    /// counters each value is a delta, so a running total is stored: Add(3) then Add(2) gives 3
    /// then 5. Observable instruments, histograms and others are stored as reported. Each entry's
    /// time is the number of milliseconds since the state was created (MeasuredFrom), cast to uint,
    /// so 1.5 s later gives 1500.
    /// </summary>
    private static void OnMeasurement<T>(Instrument instrument, T measurement, ReadOnlySpan<KeyValuePair<string, object?>> tags, object? state)
        where T : unmanaged
    {
        var instrumentState = (InstrumentState)state!;

        lock (instrumentState.SyncRoot)
        {
            var value = Convert.ToDouble(measurement);
            if (!instrument.IsObservable && instrumentState.Type is PerformanceMetricInstrumentType.Counter or PerformanceMetricInstrumentType.UpDownCounter)
                instrumentState.CurrentMeasurements.Add(new PerformanceMetricValue((uint)instrumentState.Stopwatch.ElapsedMilliseconds, instrumentState.CounterValue += value));
            else
                instrumentState.CurrentMeasurements.Add(new PerformanceMetricValue((uint)instrumentState.Stopwatch.ElapsedMilliseconds, value));
        }
    }

    private class InstrumentState
    {
        public InstrumentState(Instrument instrument, PerformanceMetricInstrumentType type)
        {
            this.Instrument = instrument;
            this.Type = type;

            SyncRoot = new object();

            this.MeasuredFrom = DateTime.Now;
            this.Stopwatch = Stopwatch.StartNew();

            this.CurrentMeasurements = new List<PerformanceMetricValue>();
        }

        public readonly object SyncRoot;

        /// <summary>
        /// Kept as a field so that Interlocked can take it by ref.
        /// </summary>
        public int Subscribers;

        /// <summary>
        /// Running total for non-observable counters; it is read and written only under SyncRoot.
        /// </summary>
        public double CounterValue { get; set; }

        public DateTime MeasuredFrom { get; }

        public Stopwatch Stopwatch { get; }

        public Instrument Instrument { get; }

        public PerformanceMetricInstrumentType Type { get; }

        public List<PerformanceMetricValue> CurrentMeasurements { get; }
    }
}
