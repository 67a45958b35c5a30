using System.Linq;

namespace CynoNor.DiagnosticsProtocol.IDE;

/// <summary>
/// Additional diagnostics protocol external events.
/// </summary>
internal record TargetConnectedEvent(TargetInfo Target) : ExternalToolEvent;

/// <summary>
/// Additional diagnostics protocol external events.
/// </summary>
internal record TargetDisconnectedEvent(string TargetId) : ExternalToolEvent;

/// <summary>
/// Additional diagnostics protocol external events.
/// </summary>
internal record XamlDiagnosticsEvent(string TargetId, XamlDiagnostic[] Diagnostics) : ExternalToolEvent;

/// <summary>
/// Log message from a target application.
/// </summary>
/// <param name="TargetId">The ID of the target that sent the log message.</param>
/// <param name="Message">The log message text.</param>
/// <param name="Level">The log level/severity.</param>
internal record TargetLogEvent(string TargetId, string Message, LogLevel Level) : ExternalToolEvent;
