using System;
using System.Collections.Generic;
using System.Diagnostics;
using CynoNor.DiagnosticsProtocol.Application;
using CynoNor.DiagnosticsProtocol.Debugger;

namespace CynoNor.DiagnosticsSupport.Services;

/// <summary>
/// One breakpoint set in the app. A framework subclass watches its event or property and calls
/// Trigger on each occurrence; Trigger counts the hit and, when the hit count meets the
/// breakpoint's criteria, logs, suspends in an attached debugger and reports the hit.
/// </summary>
internal abstract class BreakpointInstance(Breakpoint breakpoint, int id, LinkedList<ILoggerObserver> logObservers) : IDisposable
{
    public int Id { get; } = id;

    public Breakpoint Breakpoint { get; set; } = breakpoint;

    public bool IsEnabled { get; set; } = true;

    public int HitCount { get; set; }

    /// <summary>
    /// Told of each hit that meets the criteria, with the hit count (set by DebuggerHandlerBase).
    /// </summary>
    internal Action<BreakpointInstance, int>? Hit { get; set; }

    [DebuggerHidden]
    protected void Trigger(object? source)
    {
        if (!IsEnabled)
            return;
        var hitCount = ++HitCount;
        var criteria = Breakpoint.CriteriaHitCount;
        var met = Breakpoint.CriteriaKind switch
        {
            BreakpointCriteriaKind.LessThan => hitCount < criteria,
            BreakpointCriteriaKind.LessThanOrEqualTo => hitCount <= criteria,
            BreakpointCriteriaKind.EqualTo => hitCount == criteria,
            BreakpointCriteriaKind.GreaterThan => hitCount > criteria,
            _ => hitCount >= criteria,
        };
        if (!met)
            return;

        if (Breakpoint.LogMessage)
            foreach (var logObserver in logObservers)
                if (logObserver.IsEnabled(LogEntryVerbosity.Debug, "Debugger"))
                    LogMessage(logObserver, source);

        Hit?.Invoke(this, hitCount);

        // The debugger stops here; the caller's frames show what raised the event or changed the property.
        if (Breakpoint.SuspendExecution && Debugger.IsAttached)
            Debugger.Break();
    }

    public virtual void Dispose()
    {
    }

    protected abstract void LogMessage(ILoggerObserver logObserver, object? source);
}
