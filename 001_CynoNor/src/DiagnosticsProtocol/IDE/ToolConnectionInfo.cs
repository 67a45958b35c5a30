using System;

namespace CynoNor.DiagnosticsProtocol.IDE
{
    /// <summary>
    /// Represents information about a tool's connection.
    /// </summary>
    /// <param name="ConnectionId">Unique identifier for the connection.</param>
    /// <param name="ServerVersion">Version of the diagnostics server.</param>
    /// <param name="ProtocolVersion">Version of the IDE protocol.</param>
    internal record ToolConnectionInfo(
        string ConnectionId,
        string ServerVersion,
        string ProtocolVersion);
}
