using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Reactive;
using CynoNor.DiagnosticsProtocol.Protocol;
using CynoNor.DiagnosticsSupport;
using CynoNor.DiagnosticsSupport.Avalonia.Controls;
using CynoNor.DiagnosticsSupport.Messaging;
using CynoNor.DiagnosticsSupport.Protocol;
using Xunit;
using static CynoNor.Tests.DiagnosticsHelpers;

namespace CynoNor.Tests;

/// <summary>
/// Attaching the developer tools to an app: the entry point, its settings and what the user sees.
/// </summary>
public class AttachTests
{
    // SetupDevToolsFor attaches once per process, so this is its only test.
    [AvaloniaFact]
    public async Task F12_starts_the_tools_hands_them_the_arguments_and_they_connect_over_the_pipe()
    {
        DiagnosticsConsts.DevToolsAppId = PipeName();
        var activation = new TaskCompletionSource<string[]>(TaskCreationOptions.RunContinuationsAsynchronously);
        using var listening = new NamedPipeMessaging(DiagnosticsConsts.DevToolsAppId).ListenForArguments()
            .Subscribe(new AnonymousObserver<string[]>(args => activation.TrySetResult(args)));
        var runner = new RecordingRunner();
        var pipe = PipeName();
        DeveloperTools.SetupDevToolsFor(Application.Current!, new DeveloperToolsOptions
        {
            Runner = runner, Protocol = new NamedPipeDeveloperToolsProtocol(pipe), ApplicationName = "Tray app",
        });
        var window = new Window();
        window.Show();

        window.KeyPress(Key.F12, RawInputModifiers.None, PhysicalKey.F12, null);
        var args = await activation.Task.WaitAsync(Wait);

        var started = Assert.Single(runner.Runs);
        Assert.Equal(started.Trim(), string.Join(' ', args).Trim());
        Assert.Contains($"--named-pipe {pipe}", started);
        await using var tools = await ConnectTools(pipe, args[2]);
        var product = await tools.Target.GetProduct();
        Assert.Equal(("Tray app", "Avalonia", Environment.ProcessId, System.Reflection.Assembly.GetEntryAssembly()!.GetName().Version!.ToString()),
            (product.ProductName, product.Framework.Framework, (int)product.Process.ProcessId, product.EntryAssembly.Version));
        Assert.Contains("GetProduct", (await tools.Target.GetCapabilities()).Services["ITargetService"]);
        window.Close();
    }

    [AvaloniaFact]
    public async Task Missing_tool_fails_the_activation_and_opens_the_install_window()
    {
        InstallWindow? opened = null;
        using var handler = Window.WindowOpenedEvent.AddClassHandler<InstallWindow>((window, _) => opened = window);
        var manager = Manager();
        var protocol = new NamedPipeDeveloperToolsProtocol(PipeName());

        await Assert.ThrowsAsync<DevToolsNotFoundException>(() => manager.ActivateAsync(protocol,
            new ExecutablePathDeveloperToolsRunner("/nonexistent/cynonor-diag-tool", false), CancellationToken.None));
        await DeveloperTools.ActivateAsync(manager, protocol, new DotNetToolDeveloperToolsRunner("cynonor-diag-no-such-tool", false));

        Assert.NotNull(opened);
        Assert.Contains("dotnet tool install --global", InstallWindow.DevToolsInstallCommand);
        opened.Close();
    }

    [Fact]
    public void Settings_override_the_options()
    {
        var options = new DeveloperToolsOptions();
        var settings = new Dictionary<string, string>
        {
            [DiagnosticsConsts.Env.DevToolsAutoConnect] = "1",
            [DiagnosticsConsts.Env.ProtocolPipeName] = "cynonor-diag-settings",
            [DiagnosticsConsts.Env.DevToolsRunner] = "none",
        };

        var applied = DeveloperTools.ApplySettings(options, settings.GetValueOrDefault);
        Assert.Equal((true, false), (applied.ConnectOnStartup, options.ConnectOnStartup));
        Assert.Equal(new NamedPipeDeveloperToolsProtocol("cynonor-diag-settings"), applied.Protocol);
        Assert.IsType<NoOpDeveloperToolsRunner>(applied.Runner);

        settings[DiagnosticsConsts.Env.ProtocolHttpPort] = "29500";
        settings[DiagnosticsConsts.Env.ProtocolHttpTimeout] = "5";
        settings[DiagnosticsConsts.Env.DevToolsRunner] = "/opt/tools/devtools";
        applied = DeveloperTools.ApplySettings(options, settings.GetValueOrDefault);
        Assert.Equal(new HttpDeveloperToolsProtocol(new Uri("http://localhost:29500/"), TimeSpan.FromSeconds(5)), applied.Protocol);
        Assert.Equal(new ExecutablePathDeveloperToolsRunner("/opt/tools/devtools", false), applied.Runner);
    }
}
