namespace CynoNor.DiagnosticsProtocol.Target;

/// <summary>
/// The UI framework the target runs on, by name and version.
/// </summary>
internal record FrameworkInformation(string Framework, Version FrameworkVersion);
