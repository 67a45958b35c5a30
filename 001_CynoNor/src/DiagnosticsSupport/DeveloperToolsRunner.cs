using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using CynoNor.DiagnosticsSupport.Avalonia.Controls;

namespace CynoNor.DiagnosticsSupport;

/// <summary>
/// Starts the standalone developer tools process; see DeveloperToolsOptions.Runner.
/// </summary>
public abstract record DeveloperToolsRunner
{
    /// <summary>
    /// Whether this runner can work on the current platform; each runner hides it with its own.
    /// </summary>
    public static bool IsSupported => true;

    /// <summary>
    /// The .NET global tool that InstallWindow tells how to install, where supported; else nothing is started.
    /// </summary>
    public static DeveloperToolsRunner Default => DotNetToolDeveloperToolsRunner.IsSupported
        ? new DotNetToolDeveloperToolsRunner(InstallWindow.DevToolsToolName, false)
        : new NoOpDeveloperToolsRunner();

    /// <summary>
    /// In-process tools share the app's process, so nothing is started.
    /// </summary>
    public static DeveloperToolsRunner Local => new NoOpDeveloperToolsRunner();

    /// <param name="args">The activation arguments, one string with spaces between.</param>
    protected internal abstract Task RunAsync(string args, CancellationToken cancellationToken);

    /// <summary>
    /// Starts the tool without a shell; its output goes where the app's goes.
    /// </summary>
    protected static Process? RunProcess(string path, bool createNoWindow, string args, string? workingDirectory)
    {
        var startInfo = new ProcessStartInfo(path, args)
        {
            UseShellExecute = false,
            CreateNoWindow = createNoWindow,
        };
        if (workingDirectory != null)
            startInfo.WorkingDirectory = workingDirectory;
        return Process.Start(startInfo);
    }

    /// <summary>
    /// Waits for the process; a non-zero exit code throws with what it wrote to its redirected streams.
    /// </summary>
    protected static async Task WaitAndEnsureExitCode(Process process, CancellationToken cancellationToken)
    {
        var stdOut = process.StartInfo.RedirectStandardOutput ? process.StandardOutput.ReadToEndAsync(cancellationToken) : Task.FromResult("");
        var stdErr = process.StartInfo.RedirectStandardError ? process.StandardError.ReadToEndAsync(cancellationToken) : Task.FromResult("");
        await process.WaitForExitAsync(cancellationToken);
        var output = (await stdOut + await stdErr).Trim();
        if (process.ExitCode != 0)
            throw new InvalidOperationException($"'{process.StartInfo.FileName}' exited with code {process.ExitCode}. {output}");
    }
}
