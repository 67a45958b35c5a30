using System;
using System.IO;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;
using CynoNor.DiagnosticsSupport.Protocol;

namespace CynoNor.DiagnosticsSupport;

/// <summary>
/// Represents a runner that starts the developer tools from an executable file.
/// </summary>
/// <param name="ExecutablePath">The path of the executable.</param>
/// <param name="WaitForExit">Whether to wait for the tool to exit before continuing.</param>
internal sealed record ExecutablePathDeveloperToolsRunner(string ExecutablePath, bool WaitForExit) : DeveloperToolsRunner
{
    /// <inheritdoc/>
    [SupportedOSPlatformGuard("macos")]
    [SupportedOSPlatformGuard("windows")]
    [SupportedOSPlatformGuard("linux")]
    public new static bool IsSupported
        => OperatingSystem.IsWindows() || OperatingSystem.IsLinux() || OperatingSystem.IsMacOS();

    /// <inheritdoc/>
    protected internal override async Task RunAsync(string args, CancellationToken cancellationToken)
    {
        if (!File.Exists(ExecutablePath))
            throw new DevToolsNotFoundException();

        using var process = RunProcess(ExecutablePath, true, args, null)
            ?? throw new InvalidOperationException($"Failed to start '{ExecutablePath}'.");
        if (WaitForExit)
            await WaitAndEnsureExitCode(process, cancellationToken);
    }
}
