namespace CynoNor.DiagnosticsSupport;

/// <summary>
/// A finished dotnet command: exit code, the error lines of both streams (null when none) and each stream.
/// </summary>
internal record DotNetRunnerResult(int ExitCode, string? ErrorLines, string StdOut, string StdErr)
{
    public void ThrowIfError()
    {
        if (ExitCode != 0)
            throw new InvalidOperationException($"dotnet exited with code {ExitCode}: {ErrorLines ?? StdErr}");
    }
}
