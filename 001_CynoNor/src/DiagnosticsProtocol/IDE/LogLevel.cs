/*
 * Four log levels, declared from Debug to Error; Debug is the zero default.
 */
namespace CynoNor.DiagnosticsProtocol.IDE;

internal enum LogLevel {
    Debug,
    Information,
    Warning,
    Error
}
