/*
 * Batches activities from System.Diagnostics activity sources into timed frames for subscribers,
 * keyed by source name. Each subscription creates a per-source state holding a queue and a timer.
 * It then rebuilds the single ActivityListener and recomputes the union of allowed activity types
 * and operation names. The listener callbacks filter by those unions, convert each activity into a
 * frame item and enqueue it on the matching source state. Each state's timer drains its queue at
 * the configured interval and sends the batch as one frame to that source's observers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using CynoNor.DiagnosticsProtocol;
using CynoNor.DiagnosticsProtocol.Profiler;
using CynoNor.DiagnosticsProtocol.Runtime;

namespace CynoNor.DiagnosticsSupport.Services;

internal class ActivityObservable
    : ObserversList<PerformanceActivityFrame, PerformanceActivityRequest>
{
    /// <summary>
    /// One state per source name; it also decides which ActivitySources the listener attaches to.
    /// </summary>
    private readonly ConcurrentDictionary<string, ActivitySourceState> _sources;
    private ActivityListener? _activityListener;
    /// <summary>
    /// Union of the allowed activity types across all current subscriptions; null until the first
    /// recompute.
    /// </summary>
    private HashSet<PerformanceActivityType>? _allowedActivityTypes;

    /// <summary>
    /// Union of allowed operation names; null means no operation filter, because at least one
    /// subscription accepts every operation.
    /// </summary>
    private HashSet<string>? _allowedOperations;
    private RuntimeObjectConverter objectConverter;

    public ActivityObservable(RuntimeObjectConverter objectConverter)
    {
        this.objectConverter = objectConverter;
        _sources = new ConcurrentDictionary<string, ActivitySourceState>();
    }

    /// <summary>
    /// Callbacks are detached before the listener is disposed, and the keys are snapshotted with
    /// ToArray so entries can be removed while looping.
    /// </summary>
    protected override void OnLastUnsubscribed()
    {
        if (_activityListener is not null)
        {
            _activityListener.ShouldListenTo = null;
            _activityListener.Sample = null;
            _activityListener.ActivityStarted = null;
            _activityListener.ActivityStopped = null;
            _activityListener.Dispose();
        }

        foreach (var key in _sources.Keys.ToArray())
        {
            if (_sources.TryRemove(key, out var value))
                value.Dispose();
        }

        base.OnLastUnsubscribed();
    }

    protected override void OnSubscribed(ObserversListPerParam observers)
    {
        base.OnSubscribed(observers);
        ReevaluateHash();
        var state = new ActivitySourceState(observers);
        // If a state already exists for this source name, the existing one is kept and the new one
        // is disposed at once, which stops its timer.
        if (!_sources.TryAdd(observers.Param.SourceName, state)) state.Dispose();

        // The listener is replaced rather than updated, so ShouldListenTo is asked again for the
        // existing sources, including the one just added.
        if (_activityListener is not null)
        {
            _activityListener.ShouldListenTo = null;
            _activityListener.Sample = null;
            _activityListener.ActivityStarted = null;
            _activityListener.ActivityStopped = null;
            _activityListener.Dispose();
            _activityListener = null;
        }

        _activityListener = new ActivityListener
        {
            ShouldListenTo = ActivityListenerShouldListenTo,
            Sample = Sample,
            ActivityStarted = ActivityStarted,
            ActivityStopped = ActivityStopped
        };
        ReevaluateHash();
        ActivitySource.AddActivityListener(_activityListener);
    }

    protected override void OnUnsubscribed(ObserversListPerParam observers)
    {
        base.OnUnsubscribed(observers);
        ReevaluateHash();
        // Disposing the state stops further timer ticks, so items still queued for that source are
        // not delivered by later ticks.
        if (_sources.TryRemove(observers.Param.SourceName, out var state)) state.Dispose();
    }

    /// <summary>
    /// Called after every subscription change so the listener callbacks see the current subscriber
    /// set. Example: one subscriber allowing operations {A} and another allowing {A, B} gives {A,
    /// B}; if either allows null, the result is null and the loop returns early.
    /// </summary>
    private void ReevaluateHash()
    {
        var allTypes = new HashSet<PerformanceActivityType>();
        foreach (var item in this)
        foreach (var allowedType in item.Param.AllowedActivityTypes)
            allTypes.Add(allowedType);
        _allowedActivityTypes = allTypes;

        var allOps = new HashSet<string>();
        foreach (var item in this)
            if (item.Param.AllowedOperations is null)
            {
                _allowedOperations = null;
                return;
            }
            else
            {
                foreach (var allowedOperation in item.Param.AllowedOperations)
                    allOps.Add(allowedOperation);
            }

        _allowedOperations = allOps;
    }

    private void ActivityStarted(Activity obj)
    {
        // The null-conditional check means nothing is recorded until the allowed types have been
        // computed.
        if (_allowedActivityTypes?.Contains(PerformanceActivityType.ActivityStarted) == true)
            RecordActivity(obj, PerformanceActivityType.ActivityStarted);
    }

    private void ActivityStopped(Activity obj)
    {
        if (_allowedActivityTypes?.Contains(PerformanceActivityType.ActivityEnded) == true)
            RecordActivity(obj, PerformanceActivityType.ActivityEnded);
    }

    private void RecordActivity(Activity obj, PerformanceActivityType type)
    {
        var tags = new Dictionary<string, ValueVariant>();
        // Tags are converted at record time; for a duplicate tag key the last value wins.
        foreach (var keyValuePair in obj.TagObjects) tags[keyValuePair.Key] = objectConverter.AsRuntimeVariant(keyValuePair.Value);

        var item = new PerformanceActivityFrameItem(obj.OperationName, type)
        {
            Duration = obj.Duration,
            StartTimeUtc = obj.StartTimeUtc,
            Id = obj.Id ?? "",
            ParentId = obj.ParentId,
            Tags = tags
        };


        // Activities from a source with no state are dropped, after the item has already been
        // built.
        if (_sources.TryGetValue(obj.Source.Name, out var state)) state.PushActivity(item);
    }

    private ActivitySamplingResult Sample(ref ActivityCreationOptions<ActivityContext> options)
    {
        // None declines the activity for this listener; AllData requests full data, so tags are
        // available to RecordActivity.
        if (_allowedOperations is not null && !_allowedOperations.Contains(options.Name))
            return ActivitySamplingResult.None;

        return ActivitySamplingResult.AllData;
    }

    private bool ActivityListenerShouldListenTo(ActivitySource s)
    {
        return _sources.ContainsKey(s.Name);
    }

    private sealed class ActivitySourceState : IDisposable
    {
        private readonly ConcurrentQueue<PerformanceActivityFrameItem> _activityItems = new();
        private readonly ObserversListPerParam _observers;
        private readonly Timer _timer;

        public ActivitySourceState(ObserversListPerParam observers)
        {
            _observers = observers;
            _timer = new Timer(OnTimerCallback, null,
                observers.Param.FrameInterval, observers.Param.FrameInterval);
        }

        public void PushActivity(PerformanceActivityFrameItem frameItem)
        {
            _activityItems.Enqueue(frameItem);
        }

        /// <summary>
        /// Runs on a thread-pool thread every FrameInterval, concurrently with PushActivity, which
        /// the concurrent queue permits; it drains whatever is present and skips empty intervals,
        /// so observers only receive non-empty frames.
        /// </summary>
        private void OnTimerCallback(object? state)
        {
            var items = new List<PerformanceActivityFrameItem>();
            while (true)
            {
                if (!_activityItems.TryDequeue(out var item))
                    break;
                items.Add(item);
            }

            if (items.Count == 0)
                return;

            var frame = new PerformanceActivityFrame(_observers.Param.SourceName, DateTimeOffset.Now)
            {
                Items = items
            };
            foreach (var observer in _observers) observer.OnNext(frame);
        }

        public void Dispose()
        {
            _timer?.Dispose();
        }
    }
}
