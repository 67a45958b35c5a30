namespace CynoNor.DiagnosticsProtocol.Application;

/// <summary>
/// Request to hot reload XAML content.
/// </summary>
/// <param name="XamlContent">The XAML content to apply.</param>
/// <param name="AssemblyName">The assembly name where the type is defined.</param>
/// <param name="TypeFullName">The full name of the target type to reload.</param>
/// <param name="FilePath">Optional file path for XAML compilation context.</param>
internal record XamlReloadRequest(
    string XamlContent,
    string? AssemblyName = null,
    string? TypeFullName = null,
    string? FilePath = null);
