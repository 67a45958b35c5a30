namespace CynoNor.DiagnosticsProtocol.Target;

/// <summary>
/// The target process; the start time is null where the platform does not tell it.
/// </summary>
internal record ProcessInformation(string ProcessName, long ProcessId, DateTime? StartTimeUtc)
{
    public string? AppBaseDirectory { get; init; }
}
