using System.Buffers;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;
using System.Text;

namespace CynoNor.DiagnosticsSupport;

/// <summary>
///     This class simplifies running dotnet commands cross-platform
/// </summary>
class DotNetRunner
{
    private readonly Lazy<(bool IsAvailable, Version? Version)> _isAvailable;
    private readonly string _dotnetCommand;

    private static DotNetRunner? s_global;

    //SearchValues should be stored in a static field instead of a singleton property.
    //From the SearchValues<string>.Create docs:
    //
    //Initialization is O(N), and the initialization cost is proportional to the number of values in values, so this method should only be used when the result is stored into a static field instead of a property.

    // This is a bit sloppy, but we want to preserve the original output so will check it separately for errors.
    private static readonly SearchValues<string> s_errorValues = SearchValues.Create(
        [" error :", ": error"],
        StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// "dotnet" is left for PATH lookup when no SDK was located.
    /// </summary>
    public static DotNetRunner Global => s_global ??= new DotNetRunner(DotNetLocator.GlobalSdk ?? "dotnet");

    public DotNetRunner(string dotnetCommand)
    {
        _dotnetCommand = dotnetCommand;
        // `dotnet --version` runs at most once per instance, on first use.
        _isAvailable = new Lazy<(bool, Version?)>(IsAvailableCore);
    }

    /// <summary>
    /// commandLine is non-null only when this returns true.
    /// </summary>
    public bool IsAvailable([NotNullWhen(true)] out string? commandLine, out Version? version)
    {
        if (_isAvailable.Value.IsAvailable)
        {
            commandLine = _dotnetCommand;
            version = _isAvailable.Value.Version;
            return true;
        }

        commandLine = null;
        version = null;
        return false;
    }

    /// <summary>
    /// Check if a tool is installed
    /// </summary>
    /// <param name="packageName">The package to check</param>
    /// <returns>True if installed, false if not installed or if dotnet is not available</returns>
    public bool IsGlobalToolInstalled(string packageName)
    {
        if (!_isAvailable.Value.IsAvailable)
        {
            return false;
        }

        var p = System.Diagnostics.Process.Start(new ProcessStartInfo
        {
            FileName = _dotnetCommand,
            ArgumentList = { "tool", "list", packageName, "--global" },
            RedirectStandardOutput = true,
            RedirectStandardError = false,
            RedirectStandardInput = true,
            UseShellExecute = false,
            CreateNoWindow = true
        })!;

        try
        {
            // Closing stdin gives the child end-of-input, so it can never wait for a reply.
            p.StandardInput.Close();
            // Output is read to the end before waiting, so a full pipe cannot stall the child.
            var output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            // This is a case-insensitive substring match, so a package whose name contains
            // packageName also counts.
            return p.ExitCode == 0 && output.IndexOf(packageName, StringComparison.OrdinalIgnoreCase) >= 0;
        }
        finally
        {
            p?.Dispose();
        }
    }

    /// <summary>
    /// Run a "dotnet" command and ensure the exit code is a success
    /// </summary>
    /// <param name="args">Command arguments</param>
    /// <param name="cancellationToken">Cancellation token</param>
    /// <returns>Output as a string</returns>
    public async Task<string> RunDotnet(IReadOnlyList<string> args, CancellationToken cancellationToken)
    {
        var result = await RunDotnetWithResult(args, cancellationToken);
        result.ThrowIfError();
        return result.StdOut;
    }

    /// <summary>
    /// Run a "dotnet" command regardless if it succeeds and report all available information
    /// </summary>
    /// <param name="args">Command arguments</param>
    /// <param name="cancellationToken">Cancellation token</param>
    /// <returns>Result information</returns>
    public Task<DotNetRunnerResult> RunDotnetWithResult(IReadOnlyList<string> args, CancellationToken cancellationToken)
        => RunDotnetWithResult(args, null, cancellationToken);

    public async Task<DotNetRunnerResult> RunDotnetWithResult(IReadOnlyList<string> args, string? workingDirectory, CancellationToken cancellationToken)
    {
        var startInfo = new ProcessStartInfo
        {
            FileName = _dotnetCommand,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            RedirectStandardInput = true,
            UseShellExecute = false,
            CreateNoWindow = true
        };
        if (workingDirectory != null)
            startInfo.WorkingDirectory = workingDirectory;
        foreach (var arg in args)
            startInfo.ArgumentList.Add(arg);
        // The child must not inherit the calling process's SDK path setting.
        startInfo.EnvironmentVariables.Remove("MSBuildSDKsPath");
        
        var output = new StringBuilder();
        var errorOutput = new StringBuilder();
        // Only lines matching s_errorValues from either stream land here. It is reported as null
        // when none matched.
        var errorLines = new StringBuilder();
        using var proc = Process.Start(startInfo) ?? throw new InvalidOperationException("Failed to start dotnet msbuild process."); 
        // Using the async APIs because I ran into deadlock issues using the sync ones.
        using var globalCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

        Task CollectStdOut(StreamReader rdr) => CollectStreamLines(rdr, output, errorLines, globalCts.Token);
        Task CollectStdErr(StreamReader rdr) => CollectStreamLines(rdr, errorOutput, errorLines, globalCts.Token);
#pragma warning disable CA1416
        // Both readers start before stdin is closed and before waiting, so neither pipe can fill
        // and block the child.
        var stdOut = CollectStdOut(proc.StandardOutput);
        var stdErr = CollectStdErr(proc.StandardError);
        proc.StandardInput.Close();
        // Cancellation kills the whole process tree. Errors are swallowed because the process can
        // exit between the check and the kill.
        using var reg = cancellationToken.Register(
            static p =>
            {
                try
                {
                    var proc = (Process)p!;
                    if (!proc.HasExited)
                        proc.Kill(true);
                }
                catch
                {
                }
            }, proc);
        await proc.WaitForExitAsync(cancellationToken);

        // SIGKILL does not guarantee that output and error streams are closed in a timely manner, it may wait for subprocesses.
        globalCts.CancelAfter(TimeSpan.FromSeconds(1));
        // After exit, the readers get one second to drain. Anything still unread is then dropped,
        // and the result uses what was collected.
        try
        {
            await Task.WhenAll(stdOut, stdErr);
        }
        catch (OperationCanceledException)
        {
            // Might happen if error/output streams are slow to close and don't return null
        }

#pragma warning restore CA1416
        return new DotNetRunnerResult(proc.ExitCode,
            errorLines.ToString().Trim() is { Length: > 0 } errors ? errors : null,
            output.ToString().Trim(), errorOutput.ToString().Trim());
    }

    /// <summary>
    /// errorBuilder is optional and receives only lines that IsErrorLine accepts.
    /// </summary>
    internal static async Task CollectStreamLines(StreamReader rdr, StringBuilder builder, StringBuilder? errorBuilder, CancellationToken cancellationToken)
    {
        while (true)
        {
            var line = await rdr.ReadLineAsync(cancellationToken).ConfigureAwait(false);
            if (line is null)
                break;
            // dotnet build on mac can write \0
            line = line.Replace("\0", "");
            builder.AppendLine(line);
            if (errorBuilder is not null)
                if (IsErrorLine(line))
                    errorBuilder.AppendLine(line);
        }
    }

    /// <summary>
    /// Case-insensitive substring test, e.g. "Foo.cs(3,1): error CS1002" matches on ": error".
    /// </summary>
    private static bool IsErrorLine(string line) => line.AsSpan().ContainsAny(s_errorValues);

    /// <summary>
    /// Exit code 0 alone means available. The version is taken from the last non-blank line with
    /// any prerelease suffix removed, e.g. "9.0.100-preview.1" gives 9.0.100. Unparsable text gives
    /// a null version, and any exception means unavailable.
    /// </summary>
    private (bool IsAvailable, Version? Version) IsAvailableCore()
    {
        try
        {
            var startInfo = new ProcessStartInfo();
            startInfo.FileName = _dotnetCommand;
            startInfo.Arguments = "--version";
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = false;
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            string? versionStr = null;
            using (var proc = Process.Start(startInfo))
            {
                proc.OutputDataReceived += (_, e) =>
                {
                    if (!string.IsNullOrWhiteSpace(e.Data))
                        versionStr = e.Data;
                };

                proc.BeginOutputReadLine();
                // The parameterless WaitForExit also waits for the async output handlers, so
                // versionStr is final here.
                proc.WaitForExit();

                if (proc.ExitCode == 0)
                {
                    if (!string.IsNullOrEmpty(versionStr) &&
                        Version.TryParse(versionStr.Split('-')[0], out var version))
                        return (true, version);
                    return (true, null);
                }
            }
        }
        catch
        {
            // ignored
        }

        return (false, null);
    }
}
