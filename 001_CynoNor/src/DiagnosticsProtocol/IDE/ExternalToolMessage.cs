using System;

namespace CynoNor.DiagnosticsProtocol.IDE
{
    /// <summary>
    /// Represents a message for external tools integration.
    /// </summary>
    /// <param name="MessageType">Type identifier for the message.</param>
    /// <param name="Payload">Optional message payload.</param>
    /// <param name="TargetId">Optional target identifier.</param>
    internal record ExternalToolMessage(
        string MessageType,
        string? Payload = null,
        string? TargetId = null);
}
