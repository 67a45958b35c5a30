/*
 * Shows a window explaining how to install a global dotnet tool, and lets the user copy the
 * install command or run it in a terminal. The tool name depends on the runtime's major version
 * and on the OS, and the install command is built from that name. The click handlers open a
 * documentation page, put the command on the clipboard, or start it through a platform-specific
 * shell. Pressing anywhere in the window starts a move drag.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Interactivity;
using Avalonia.Threading;

namespace CynoNor.DiagnosticsSupport.Avalonia.Controls;

/// <summary>
/// Window that shows installation instructions for CynoNor.DeveloperTools.
/// </summary>
internal partial class InstallWindow : Window
{
    /// <summary>
    /// Developer Tools NuGet package name, tool name and command
    /// </summary>
    public static string DevToolsToolName => Environment.Version.Major >= 10
        ? "CynoNor.DeveloperTools"
        : "CynoNor.DeveloperTools." + (
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? "Windows"
            : RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? "Linux"
            : "macOS");

    /// <summary>
    /// For example, on runtime 8 on Linux this gives "dotnet tool install --global
    /// CynoNor.DeveloperTools.Linux"; from runtime 10 onward the OS suffix is dropped.
    /// </summary>
    public static string DevToolsInstallCommand => "dotnet tool install --global " + DevToolsToolName;

    public InstallWindow()
    {
        InitializeComponent();
    }

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);
        // Runs after the base handler, so that any press on the window surface lets the user drag
        // the window.
        BeginMoveDrag(e);
    }

    private void GettingStarted_OnClick(object? sender, RoutedEventArgs e)
    {
        var uri = new Uri("https://docs.example/tools/developer-tools/installation");
        Launcher.LaunchUriAsync(uri);
    }

    private void CopyCommand_OnClick(object? sender, RoutedEventArgs e)
    {
        // When Clipboard is null, nothing is copied; the returned task is not awaited.
        Clipboard?.SetTextAsync(DevToolsInstallCommand);
    }

    private void RunCommand_OnClick(object? sender, RoutedEventArgs e)
    {
        // On a platform other than these three, the click does nothing.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            RunWindows(DevToolsInstallCommand);
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            RunMacOS(DevToolsInstallCommand);
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            RunLinuxBash(DevToolsInstallCommand);
        }
    }

    private static void RunWindows(string command)
    {
        Process.Start(new ProcessStartInfo
        {
            FileName = "cmd.exe",
            Arguments = "/k \"" + command + "\"",
            UseShellExecute = true,
            CreateNoWindow = false,
        });
    }

    private static void RunMacOS(string command)
    {
        // Backslashes are escaped before quotes, so the backslashes added for quotes are not
        // doubled again.
        var escaped = command.Replace("\\", "\\\\").Replace("\"", "\\\"");
        var script =
            "tell application \\\"Terminal\\\" to do script \\\"" + escaped + "; echo 'Done'; exec bash\\\"";
        Process.Start(new ProcessStartInfo
        {
            FileName = "osascript",
            Arguments = "-e \"" + script + "\"",
            UseShellExecute = false,
        });
    }

    private static void RunLinuxBash(string command)
    {
        Process.Start(new ProcessStartInfo
        {
            FileName = "bash",
            Arguments = "-c \"" + command + "; exec bash\"",
            UseShellExecute = false,
        });
    }
}
