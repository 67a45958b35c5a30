namespace CynoNor.DiagnosticsProtocol.IDE;

/// <summary>
/// Sent from the IDE to the target app.
/// The <see cref="XamlContent"/> is the complete updated content of the XAML file.
/// </summary>
/// <param name="XamlContent">The complete updated XAML file content (raw text).</param>
/// <param name="FilePath">Optional file path so targets can identify which file changed.</param>
/// <param name="TargetId">Optional specific target GUID. When null, all targets are updated.</param>
internal record XamlUpdateRequest(
    string XamlContent,
    string? FilePath = null,
    string? TargetId = null,
    string? AssemblyName = null,
    string? TypeFullName = null
);

/// <summary>
/// Per-target result within a <see cref="XamlUpdateResponse"/>.
/// </summary>
/// <param name="TargetId">The target that produced this result.</param>
/// <param name="Success">Whether the XAML was successfully applied to this target.</param>
/// <param name="Diagnostics">Structured diagnostics (errors, warnings) for this target.</param>
/// <param name="UpdatedControlCount">Number of controls that were updated.</param>
internal record XamlTargetResult(
    string TargetId,
    bool Success,
    XamlDiagnostic[]? Diagnostics = null,
    int UpdatedControlCount = 0
);

/// <summary>
/// Response from the target app after attempting a XAML live update.
/// Contains per-target results with structured diagnostics.
/// </summary>
/// <param name="Success">Whether the update succeeded.</param>
/// <param name="TargetResults">Per-target results with diagnostics and match counts.</param>
/// <param name="ErrorMessage">Error message if the update failed. Null on success.</param>
internal record XamlUpdateResponse(
    bool Success,
    XamlTargetResult[]? TargetResults = null,
    string? ErrorMessage = null
);
