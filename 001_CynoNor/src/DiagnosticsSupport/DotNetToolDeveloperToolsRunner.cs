using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;
using CynoNor.DiagnosticsSupport.Protocol;

namespace CynoNor.DiagnosticsSupport;

/// <summary>
/// Represents a runner that executes a .NET tool from the .NET tools directory.
/// </summary>
/// <param name="ToolName">
/// The name of the .NET tool to execute.
/// </param>
/// <param name="WaitForExit">
/// Whether to wait for the tool to exit before continuing.
/// </param>
internal sealed record DotNetToolDeveloperToolsRunner(string ToolName, bool WaitForExit) : DeveloperToolsRunner
{
    /// <summary>
    /// Computed once and cached, so a later change to DOTNET_CLI_HOME has no effect on this
    /// process.
    /// </summary>
    private static string? s_dotNetToolsRoot;

    /// <summary>
    /// Gets the root directory of .NET tools.
    /// </summary>
    public static string DotNetToolsRoot
    {
        get
        {
            if (s_dotNetToolsRoot is null)
            {
                // DOTNET_CLI_HOME takes precedence over the user profile; for example, with it set
                // to /opt/cli the root becomes /opt/cli/.dotnet/tools.
                var dotNetHome = Environment.GetEnvironmentVariable("DOTNET_CLI_HOME")
                    ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                s_dotNetToolsRoot = Path.Combine(dotNetHome, ".dotnet", "tools");
            }

            return s_dotNetToolsRoot;
        }
    }

    /// <inheritdoc/>
    [SupportedOSPlatformGuard("macos")]
    [SupportedOSPlatformGuard("windows")]
    [SupportedOSPlatformGuard("linux")]
    public new static bool IsSupported
        => ExecutablePathDeveloperToolsRunner.IsSupported;

    /// <inheritdoc/>
    protected internal override async Task RunAsync(string args, CancellationToken cancellationToken)
    {
        // Global tool shims have an .exe extension only on Windows; on other systems the file is
        // the bare tool name.
        var isWindows = RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
        var toolPath = Path.Combine(
            DotNetToolsRoot,
            isWindows ? $"{ToolName}.exe" : ToolName);

        // A missing shim means the tool is not installed globally, which DevToolsNotFoundException
        // keeps separate from a failure to start.
        if (!File.Exists(toolPath))
        {
            throw new DevToolsNotFoundException();
        }

        using var process = RunProcess(toolPath, true, $" -- {args}", null);
        if (process is null)
        {
            throw new InvalidOperationException($"Failed to start the .NET tool '{ToolName}'.");
        }

        if (WaitForExit)
        {
            await WaitAndEnsureExitCode(process, cancellationToken);
        }
    }
}
