using System;

namespace CynoNor.DiagnosticsSupport.Logging;

/// <summary>
/// The observers of a log collector. Logs come often and on any thread, so they read a copy that
/// is replaced whenever an observer comes or goes.
/// </summary>
internal sealed class LoggerObservers
{
    private readonly object _lock = new();

    public ILoggerObserver[] Current { get; private set; } = [];

    /// <summary>
    /// first runs before the first observer is added, last once the last one has left.
    /// </summary>
    public IDisposable Subscribe(ILoggerObserver observer, Action? first = null, Action? last = null)
    {
        lock (_lock)
        {
            if (Current.Length == 0)
                first?.Invoke();
            Current = [.. Current, observer];
        }
        return DiagnosticsProtocol.Disposable.Create(() =>
        {
            lock (_lock)
            {
                var index = Array.IndexOf(Current, observer);
                if (index < 0)
                    return;
                Current = [.. Current[..index], .. Current[(index + 1)..]];
                if (Current.Length == 0)
                    last?.Invoke();
            }
        });
    }

    public void Clear()
    {
        lock (_lock)
            Current = [];
    }
}
