using System.Collections.Generic;

namespace CynoNor.DiagnosticsProtocol.Application;

/// <summary>
/// Result of XAML reload operation.
/// </summary>
/// <param name="Success">Whether the operation succeeded.</param>
/// <param name="UpdatedInstanceCount">Number of live instances that were updated (0 for non-styled reload).</param>
/// <param name="Diagnostics">Diagnostic messages from the operation.</param>
/// <param name="ErrorMessage">Error message if the operation failed.</param>
internal record XamlReloadResult(
    bool Success,
    int UpdatedInstanceCount = 0,
    IReadOnlyList<XamlReloadDiagnostic>? Diagnostics = null,
    string? ErrorMessage = null);
