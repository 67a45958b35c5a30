/*
 * Record selecting the in-process diagnostics protocol kind, with no extra settings.
 */
namespace CynoNor.DiagnosticsSupport;

internal record InProcessDeveloperToolsProtocol() :
    DeveloperToolsProtocol(DiagnosticsProtocol.Protocol.DiagnosticsProtocolKind.InProcess);
