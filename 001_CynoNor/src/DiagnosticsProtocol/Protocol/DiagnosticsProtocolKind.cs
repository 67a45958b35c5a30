/*
 * Transports that can carry the diagnostics protocol: HTTP, named pipes, or in-process calls.
 */
namespace CynoNor.DiagnosticsProtocol.Protocol;

public enum DiagnosticsProtocolKind {
    Http,
    NamedPipes,
    InProcess
}
