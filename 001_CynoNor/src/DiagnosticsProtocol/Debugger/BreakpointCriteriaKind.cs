/*
 * Comparison operators that a breakpoint condition can use, running from less-than to
 * greater-than-or-equal.
 */
namespace CynoNor.DiagnosticsProtocol.Debugger;

internal enum BreakpointCriteriaKind {
    LessThan,
    LessThanOrEqualTo,
    EqualTo,
    GreaterThan,
    GreaterThanOrEqualTo
}
