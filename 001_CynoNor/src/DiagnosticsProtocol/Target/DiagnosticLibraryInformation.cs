namespace CynoNor.DiagnosticsProtocol.Target;

/// <summary>
/// This library's version and protocol version, with the framework versions it was limited to.
/// </summary>
internal record DiagnosticLibraryInformation(string Version, string ProtocolVersion)
{
    /// <summary>
    /// Keyed by framework name; empty when the library works with any version.
    /// </summary>
    public IReadOnlyDictionary<string, SupportedFrameworkCompatibility> FrameworkCompatibility { get; init; } =
        new Dictionary<string, SupportedFrameworkCompatibility>();
}
