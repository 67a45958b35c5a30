/*
 * Three severity levels for diagnostics, declared from Info to Error; Info is the zero default.
 */
namespace CynoNor.DiagnosticsProtocol.IDE;

internal enum DiagnosticSeverity {
    Info,
    Warning,
    Error
}
