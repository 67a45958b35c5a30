/*
 * Launches a macOS application by bundle identifier through the `open` command, then awaits that
 * command with the shared exit-code check. Failures whose message names a Launch Services lookup
 * error are rethrown as DevToolsNotFoundException.
 */
using System;
using System.Diagnostics;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;
using CynoNor.DiagnosticsSupport.Protocol;

namespace CynoNor.DiagnosticsSupport;

/// <summary>
/// Represents a runner that starts an Apple bundle.
/// </summary>
/// <param name="BundleId">
/// The bundle identifier of the application.
/// </param>
internal sealed record AppleBundleDeveloperToolsRunner(string BundleId) : DeveloperToolsRunner
{
    /// <inheritdoc/>
    [SupportedOSPlatformGuard("macos")]
    public new static bool IsSupported
        => OperatingSystem.IsMacOS();
    
    /// <inheritdoc/>
    protected internal override async Task RunAsync(string args, CancellationToken cancellationToken)
    {
        using var process = new Process();
        {
            process.StartInfo.FileName = "open";
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            // Everything after `--args` goes to the launched application, not to `open`; args is
            // inserted as given, without quoting.
            process.StartInfo.Arguments = $" -b {BundleId} --args {args}";
            process.StartInfo.CreateNoWindow = true;
            
            // A false result means no process was started, so nothing can be awaited.
            if (!process.Start())
            {
                throw new InvalidOperationException($"Failed to start the Apple bundle '{BundleId}'.");
            }

            try
            {
                // Only exceptions whose message contains one of the two Launch Services error
                // names are translated; all others propagate unchanged.
                await WaitAndEnsureExitCode(process, cancellationToken);
            }
            catch (Exception exception) when (exception.Message.Contains("LSCopyApplicationURLsForBundleIdentifier")
                || exception.Message.Contains("kLSApplicationNotFoundErr"))
            {
                // The original exception is not attached as an inner exception.
                throw new DevToolsNotFoundException();
            }
        }
    }
}
