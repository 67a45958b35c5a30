/*
 * Log forwarding: an observer filters entries by level and area and receives them, and subscribing
 * returns an IDisposable handle.
 */
using CynoNor.DiagnosticsProtocol.Application;

namespace CynoNor.DiagnosticsSupport;

public interface ILoggerObserver
{
    bool IsEnabled(LogEntryVerbosity level, string area);
    void Log(LogEntryVerbosity level, string area, object? source, string? messageTemplate, Exception? exception, params ReadOnlySpan<object?> propertyValues);
}

public interface ILoggerObservable
{
    IDisposable Subscribe(ILoggerObserver observer);
}
