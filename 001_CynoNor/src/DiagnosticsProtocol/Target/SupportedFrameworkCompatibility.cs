namespace CynoNor.DiagnosticsProtocol.Target;

/// <summary>
/// The framework versions a diagnostics library works with, both ends included.
/// </summary>
internal record SupportedFrameworkCompatibility(Version MinimumVersion, Version MaximumVersion)
{
    /// <summary>
    /// No limit either way; a target with this compatibility does not report it.
    /// </summary>
    public static SupportedFrameworkCompatibility Any { get; } = new(new Version(0, 0), new Version(int.MaxValue, int.MaxValue));
}
