namespace CynoNor.DiagnosticsProtocol.Application;

/// <summary>
/// Severity levels for XAML reload diagnostics.
/// </summary>
internal enum XamlReloadSeverity
{
    /// <summary>
    /// Explicit values pin each member's number, so reordering members keeps it unchanged; a higher
    /// value always means a more severe diagnostic.
    /// </summary>
    Info = 0,
    Warning = 1,
    Error = 2
}

/// <summary>
/// Represents a diagnostic message from XAML reload operation.
/// </summary>
/// <param name="Severity">The severity of the diagnostic.</param>
/// <param name="Message">The diagnostic message.</param>
/// <param name="Code">Optional diagnostic code.</param>
/// <param name="Line">Optional line number where the diagnostic occurred.</param>
/// <param name="Column">Optional column number where the diagnostic occurred.</param>
internal record XamlReloadDiagnostic(
    XamlReloadSeverity Severity,
    string Message,
    string? Code = null,
    int? Line = null,
    int? Column = null);
