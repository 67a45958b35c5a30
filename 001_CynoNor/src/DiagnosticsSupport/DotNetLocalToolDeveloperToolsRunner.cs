using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;
using CynoNor.DiagnosticsSupport.Protocol;

namespace CynoNor.DiagnosticsSupport;

/// <summary>
/// Represents a runner that executes a developer tool using the .NET CLI.
/// </summary>
/// <param name="ToolName">
/// The name of the .NET local tool to execute.
/// </param>
/// <param name="WaitForExit">
/// Whether to wait for the tool to exit before continuing.
/// </param>
internal sealed record DotNetLocalToolDeveloperToolsRunner(string ToolName, bool WaitForExit) : DeveloperToolsRunner
{
    /// <inheritdoc/>
    [SupportedOSPlatformGuard("macos")]
    [SupportedOSPlatformGuard("windows")]
    [SupportedOSPlatformGuard("linux")]
    public new static bool IsSupported
        => ExecutablePathDeveloperToolsRunner.IsSupported && DotNetRunner.Global.IsAvailable(out _, out _);

    /// <inheritdoc/>
    protected internal override async Task RunAsync(string args, CancellationToken cancellationToken)
    {
        // The SDK check is repeated at run time because IsSupported may be read well before the
        // launch, or never.
        if (!DotNetRunner.Global.IsAvailable(out var dotNetExecutable, out _))
        {
            throw new InvalidOperationException("The .NET SDK is not available.");
        }

        // The app's output folder is handed to RunProcess; `dotnet tool run` looks for the local
        // tool manifest from the working directory upward.
        var baseDirectory = AppContext.BaseDirectory;
        using var process = RunProcess(
            dotNetExecutable,
            true,
            $" tool run {ToolName} -- {args}",
            baseDirectory);

        if (process is null)
        {
            throw new InvalidOperationException($"Failed to start the .NET local tool '{ToolName}'. Ensure it is installed in the local tool manifest via 'dotnet tool install {ToolName} --local'.");
        }

        // When not waiting, disposing the Process on return does not stop the tool, and its exit
        // code is never checked.
        if (WaitForExit)
        {
            await WaitAndEnsureExitCode(process, cancellationToken);
        }
    }
}
