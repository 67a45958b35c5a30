using System;

namespace CynoNor.DiagnosticsProtocol.IDE
{
    /// <summary>
    /// Represents a request from an external tool to connect to the server.
    /// </summary>
    /// <param name="ToolName">Name of the connecting tool.</param>
    /// <param name="ToolVersion">Version of the connecting tool.</param>
    /// <param name="Capabilities">Tool capabilities.</param>
    internal record ToolConnectRequest(
        string ToolName,
        string ToolVersion,
        string[]? Capabilities = null);
}
