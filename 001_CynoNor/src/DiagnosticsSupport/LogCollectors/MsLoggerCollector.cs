using System;
using System.Collections.Generic;
using CynoNor.DiagnosticsProtocol.Application;
using Microsoft.Extensions.Logging;

namespace CynoNor.DiagnosticsSupport.LogCollectors;

/// <summary>
/// A Microsoft.Extensions.Logging provider whose loggers hand each entry at or above the minimum
/// level to the developer tools' observers, the category as the area.
/// </summary>
public sealed class MsLoggerCollector(LogLevel minLevel) : ILoggerProvider, ILoggerObservable
{
    private readonly LogLevel _minLevel = minLevel;
    private readonly List<ILoggerObserver> _observers = [];

    public ILogger CreateLogger(string categoryName) => new CollectorLogger(this, categoryName);

    public IDisposable Subscribe(ILoggerObserver observer)
    {
        lock (_observers)
            _observers.Add(observer);
        return DiagnosticsProtocol.Disposable.Create(() =>
        {
            lock (_observers)
                _observers.Remove(observer);
        });
    }

    public void Dispose()
    {
        lock (_observers)
            _observers.Clear();
    }

    private ILoggerObserver[] Snapshot()
    {
        lock (_observers)
            return _observers.ToArray();
    }

    /// <summary>
    /// Trace and Debug map to Verbose and Debug, and so on up to Critical as Fatal.
    /// </summary>
    private static LogEntryVerbosity ToVerbosity(LogLevel level) => (LogEntryVerbosity)Math.Min((int)level, 5);

    private sealed class CollectorLogger(MsLoggerCollector owner, string category) : ILogger
    {
        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;

        public bool IsEnabled(LogLevel logLevel) =>
            logLevel >= owner._minLevel && logLevel != LogLevel.None && owner.Snapshot().Length > 0;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
        {
            if (!IsEnabled(logLevel))
                return;
            var verbosity = ToVerbosity(logLevel);
            foreach (var observer in owner.Snapshot())
                if (observer.IsEnabled(verbosity, category))
                    observer.Log(verbosity, category, null, formatter(state, exception), exception);
        }
    }
}
