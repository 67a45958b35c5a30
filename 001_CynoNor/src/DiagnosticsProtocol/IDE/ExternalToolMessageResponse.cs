using System;

namespace CynoNor.DiagnosticsProtocol.IDE
{
    /// <summary>
    /// Represents a response to an external tool message.
    /// </summary>
    /// <param name="Success">Whether the message was successfully processed.</param>
    /// <param name="MessageType">Type identifier for the response.</param>
    /// <param name="ResponsePayload">Optional response payload.</param>
    /// <param name="ErrorMessage">Error message if processing failed.</param>
    internal record ExternalToolMessageResponse(
        bool Success,
        string MessageType,
        string? ResponsePayload = null,
        string? ErrorMessage = null);
}
