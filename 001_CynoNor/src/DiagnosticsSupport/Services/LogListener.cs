using System;
using System.Collections.Generic;
using System.Linq;
using CynoNor.DiagnosticsProtocol;
using CynoNor.DiagnosticsProtocol.Application;
using CynoNor.DiagnosticsProtocol.Runtime;

namespace CynoNor.DiagnosticsSupport.Services;

/// <summary>
/// The log observer behind IApplicationService.LogEntryAdded: while the tools watch the logs it
/// observes every log collector, and hands each entry to the watchers whose filter lets its level
/// and area through.
/// </summary>
internal class LogListener(ILoggerObservable[] observables, RuntimeObjectConverter objectConverter, Func<object, bool> isSourceAttached)
    : ObserversList<LogEntry, LogEntryFilter>, ILoggerObserver
{
    private IDisposable[] _subscriptions = [];

    /// <summary>
    /// The watchers, copied whenever one comes or goes: logs arrive on any thread.
    /// </summary>
    private ObserversListPerParam[] _watchers = [];

    public new IObservable<LogEntry> Get(LogEntryFilter? filter) => base.Get(filter ?? new LogEntryFilter());

    protected override void OnFirstSubscribed() => _subscriptions = observables.Select(o => o.Subscribe(this)).ToArray();

    protected override void OnSubscribed(ObserversListPerParam watcher) => _watchers = this.ToArray();

    protected override void OnUnsubscribed(ObserversListPerParam watcher) => _watchers = this.ToArray();

    protected override void OnLastUnsubscribed()
    {
        foreach (var subscription in _subscriptions)
            subscription.Dispose();
        _subscriptions = [];
    }

    public bool IsEnabled(LogEntryVerbosity level, string area) => _watchers.Any(o => Accepts(o.Param, level, area));

    public void Log(LogEntryVerbosity level, string area, object? source, string? messageTemplate, Exception? exception, params ReadOnlySpan<object?> propertyValues)
    {
        var watchers = _watchers.Where(o => Accepts(o.Param, level, area)).ToArray();
        if (watchers.Length == 0)
            return;

        var args = new ValueVariant[propertyValues.Length];
        for (var i = 0; i < args.Length; i++)
            args[i] = objectConverter.AsRuntimeVariant(propertyValues[i]);
        var entry = new LogEntry(level, DateTime.Now)
        {
            Template = messageTemplate ?? string.Empty,
            Area = area,
            Source = ClrRegistry.AsObjectReference(source),
            IsSourceAttachedTreeNode = source is not null && isSourceAttached(source),
            Exception = exception is null ? null : new RemoteException(exception),
            Args = args,
        };
        foreach (var watcher in watchers)
            foreach (var observer in watcher.ToArray())
                observer.OnNext(entry);
    }

    /// <summary>
    /// An area named in the filter has its own minimum level; other areas have the filter's.
    /// </summary>
    private static bool Accepts(LogEntryFilter filter, LogEntryVerbosity level, string area) =>
        level >= (filter.AreaVerbosity?.TryGetValue(area, out var areaLevel) == true ? areaLevel : filter.MinVerbosity);
}
