using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CynoNor.DiagnosticsProtocol;
using CynoNor.DiagnosticsProtocol.Debugger;

namespace CynoNor.DiagnosticsSupport.Services;

/// <summary>
/// The debugger service: the framework subclass makes the breakpoint instances, this base numbers
/// them, updates them and streams their hits. A breakpoint set with RemoveOnceHit goes away at its
/// first hit, which is reported with Remove set.
/// </summary>
internal abstract class DebuggerHandlerBase : IDebuggerService
{
    private readonly Dictionary<int, BreakpointInstance> _breakpoints = [];
    private readonly ObserversList<BreakpointHit> _hits = new();
    private int _lastId;

    protected abstract BreakpointInstance? CreateBreakpoint(EventBreakpointPlacement placement, Breakpoint breakpoint, int breakpointId);

    protected abstract BreakpointInstance? CreateBreakpoint(PropertyBreakpointPlacement placement, Breakpoint breakpoint, int breakpointId);

    /// <summary>
    /// Null when the placement names an object, event or property that the app does not know.
    /// </summary>
    public Task<int?> SetBreakpoint(BreakpointPlacement placement, Breakpoint breakpoint)
    {
        var id = _lastId + 1;
        var instance = placement switch
        {
            EventBreakpointPlacement e => CreateBreakpoint(e, breakpoint, id),
            PropertyBreakpointPlacement p => CreateBreakpoint(p, breakpoint, id),
            _ => throw new ArgumentException($"Unknown breakpoint placement {placement.GetType().Name}."),
        };
        if (instance is null)
            return Task.FromResult<int?>(null);

        _lastId = id;
        instance.Hit = OnHit;
        _breakpoints.Add(id, instance);
        return Task.FromResult<int?>(id);
    }

    public Task UpdateBreakpoint(int breakpointId, Breakpoint breakpoint, bool isEnabled, bool resetHitCount)
    {
        if (!_breakpoints.TryGetValue(breakpointId, out var instance))
            throw new ArgumentException($"Unknown breakpoint id {breakpointId}.");
        instance.Breakpoint = breakpoint;
        instance.IsEnabled = isEnabled;
        if (resetHitCount)
            instance.HitCount = 0;
        return Task.CompletedTask;
    }

    public IObservable<BreakpointHit> BreakpointHit() => _hits;

    private void OnHit(BreakpointInstance instance, int hitCount)
    {
        var remove = instance.Breakpoint.RemoveOnceHit;
        if (remove)
        {
            _breakpoints.Remove(instance.Id);
            instance.Dispose();
        }
        _hits.OnNext(new BreakpointHit(instance.Id, hitCount, remove));
    }
}
