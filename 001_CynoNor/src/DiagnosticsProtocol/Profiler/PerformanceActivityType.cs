/*
 * Markers for an activity's start and end; numbering begins at 1, so the zero default matches
 * neither member.
 */
namespace CynoNor.DiagnosticsProtocol.Profiler;

internal enum PerformanceActivityType {
    ActivityStarted = 1,
    ActivityEnded,
}
