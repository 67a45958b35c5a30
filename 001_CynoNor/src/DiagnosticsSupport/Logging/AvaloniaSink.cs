/*
 * Puts itself in Avalonia's global Logger.Sink only while it has observers, and passes each log
 * event on to the sink it replaced. Subscribing the first observer swaps it in. Removing the last
 * observer swaps the earlier sink back. Levels are cast to LogEntryVerbosity by their numeric
 * value.
 */
using System;
using Avalonia.Logging;
using CynoNor.DiagnosticsProtocol.Application;

namespace CynoNor.DiagnosticsSupport.Logging;

/// <summary>
/// Avalonia's log sink for the developer tools: while someone observes it, it stands in
/// Logger.Sink and hands each event to the observers and to the sink it replaced.
/// </summary>
public sealed class AvaloniaSink : ILogSink, ILoggerObservable
{
    public static AvaloniaSink Instance { get; } = new();

    private readonly LoggerObservers _observers = new();
    private ILogSink? _inner;

    /// <summary>
    /// The private constructor leaves Instance as the only sink that takes over Logger.Sink.
    /// </summary>
    private AvaloniaSink()
    {
    }

    public IDisposable Subscribe(ILoggerObserver observer) =>
        _observers.Subscribe(observer, () =>
        {
            // Whatever sink is in place when the first observer arrives is kept, so its events
            // still reach it.
            _inner = Logger.Sink;
            Logger.Sink = this;
        }, () =>
        {
            // Restores the earlier sink only if nothing has replaced this one since.
            if (Logger.Sink == this)
                Logger.Sink = _inner;
        });

    public bool IsEnabled(LogEventLevel level, string area)
    {
        // Returns true when either the earlier sink or any observer wants the event, so Avalonia
        // does not skip it.
        if (_inner?.IsEnabled(level, area) == true)
            return true;
        foreach (var observer in _observers.Current)
            if (observer.IsEnabled((LogEntryVerbosity)level, area))
                return true;
        return false;
    }

    public void Log(LogEventLevel level, string area, object? source, string messageTemplate) =>
        Log(level, area, source, messageTemplate, []);

    public void Log(LogEventLevel level, string area, object? source, string messageTemplate, params object?[] propertyValues)
    {
        if (_inner?.IsEnabled(level, area) == true)
            _inner.Log(level, area, source, messageTemplate, propertyValues);
        foreach (var observer in _observers.Current)
            if (observer.IsEnabled((LogEntryVerbosity)level, area))
                observer.Log((LogEntryVerbosity)level, area, source, messageTemplate, null, propertyValues);
    }
}
