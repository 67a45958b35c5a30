/*
 * Debugger contract for placing breakpoints, updating them later, and observing a stream that
 * reports each breakpoint hit.
 */
using CynoNor.DiagnosticsProtocol.Protocol;

namespace CynoNor.DiagnosticsProtocol.Debugger;

internal interface IDebuggerService {
    /// <summary>
    /// The returned id is nullable, while UpdateBreakpoint takes a non-null int id.
    /// </summary>
    Task<int?> SetBreakpoint(BreakpointPlacement placement, Breakpoint breakpoint);
    Task UpdateBreakpoint(int breakpointId, Breakpoint breakpoint, bool isEnabled, bool resetHitCount);

    IObservable<BreakpointHit> BreakpointHit();
}
