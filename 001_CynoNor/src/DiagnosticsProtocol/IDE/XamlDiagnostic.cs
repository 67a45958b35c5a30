namespace CynoNor.DiagnosticsProtocol.IDE
{
    /// <summary>
    /// Represents a XAML diagnostic message.
    /// </summary>
    /// <param name="Severity">Severity of the diagnostic message</param>
    /// <param name="Message">Content of the diagnostic message</param>
    /// <param name="Code">Optional code identifying the kind of diagnostic message</param>
    /// <param name="FilePath">Optional path of the file the diagnostic refers to</param>
    /// <param name="Line">Optional starting line of the diagnostic.</param>
    /// <param name="Column">Optional starting column of the diagnostic.</param>
    /// <param name="EndLine">Optional ending line of the diagnostic.</param>
    /// <param name="EndColumn">Optional ending column of the diagnostic.</param>
    internal record XamlDiagnostic(
        DiagnosticSeverity Severity,
        string Message,
        string? Code = null,
        string? FilePath = null,
        int? Line = null,
        int? Column = null,
        int? EndLine = null,
        int? EndColumn = null);
}
