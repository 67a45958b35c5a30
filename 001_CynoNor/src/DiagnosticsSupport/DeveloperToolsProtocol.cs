using CynoNor.DiagnosticsProtocol.Protocol;

namespace CynoNor.DiagnosticsSupport;

/// <summary>
/// How the app and the developer tools reach each other. Records compare by value, so equal
/// protocols share one connection.
/// </summary>
public abstract record DeveloperToolsProtocol(DiagnosticsProtocolKind Kind);
