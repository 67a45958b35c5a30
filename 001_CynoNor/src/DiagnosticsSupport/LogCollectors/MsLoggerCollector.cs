using System;
using CynoNor.DiagnosticsProtocol.Application;
using CynoNor.DiagnosticsSupport.Logging;
using Microsoft.Extensions.Logging;

namespace CynoNor.DiagnosticsSupport.LogCollectors;

/// <summary>
/// A Microsoft.Extensions.Logging provider whose loggers hand each entry at or above the minimum
/// level to the developer tools' observers, the category as the area.
/// </summary>
public sealed class MsLoggerCollector(LogLevel minLevel) : ILoggerProvider, ILoggerObservable
{
    private readonly LogLevel _minLevel = minLevel;
    private readonly LoggerObservers _observers = new();

    public ILogger CreateLogger(string categoryName) => new CollectorLogger(this, categoryName);

    public IDisposable Subscribe(ILoggerObserver observer) => _observers.Subscribe(observer);

    public void Dispose() => _observers.Clear();

    /// <summary>
    /// Trace and Debug map to Verbose and Debug, and so on up to Critical as Fatal.
    /// </summary>
    private static LogEntryVerbosity ToVerbosity(LogLevel level) => (LogEntryVerbosity)Math.Min((int)level, 5);

    private sealed class CollectorLogger(MsLoggerCollector owner, string category) : ILogger
    {
        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;

        public bool IsEnabled(LogLevel logLevel) =>
            logLevel >= owner._minLevel && logLevel != LogLevel.None && owner._observers.Current.Length > 0;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
        {
            if (!IsEnabled(logLevel))
                return;
            var verbosity = ToVerbosity(logLevel);
            foreach (var observer in owner._observers.Current)
                if (observer.IsEnabled(verbosity, category))
                    observer.Log(verbosity, category, null, formatter(state, exception), exception);
        }
    }
}
