namespace CynoNor.DiagnosticsProtocol.Target;

/// <summary>
/// The target's entry assembly; framework and configuration are null where the assembly does not say.
/// </summary>
internal record EntryAssemblyInformation(string Name, string Version, string? TargetFramework, string? Configuration);
