/*
 * Attaches the developer tools to an Avalonia app under the headless test platform. A key gesture
 * and a discovery request each start the tools through a recording runner and hand them activation
 * arguments over a named pipe, and the test then connects with those arguments as the tools would.
 * Failing activations are judged by the window they open. The mapping of settings onto options is
 * checked on its own, with no app running.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using System.IO.Pipes;
using CynoNor.DiagnosticsProtocol.Protocol;
using CynoNor.DiagnosticsSupport;
using CynoNor.DiagnosticsSupport.Avalonia.Controls;
using CynoNor.DiagnosticsSupport.Protocol;
using DevTools;
using Xunit;
using static CynoNor.Tests.DiagnosticsHelpers;

namespace CynoNor.Tests;

/// <summary>
/// Attaching the developer tools to an app: the entry point, its settings and what the user sees.
/// </summary>
public class AttachTests
{
    // SetupDevToolsFor attaches once per process, and its connections answer on the dispatcher of the
    // test that attached (each test has its own): this is its only test, the gesture and discovery both.
    [AvaloniaFact]
    public async Task F12_and_a_discovery_request_start_the_tools_hand_them_the_arguments_and_they_connect()
    {
        // The id is set before SetupDevToolsFor so that the app sends its activation arguments to
        // the listener below, which is opened on the same name.
        DiagnosticsConsts.DevToolsAppId = PipeName();
        var nextActivation = ListenForActivations(DiagnosticsConsts.DevToolsAppId, out var listening);
        using var _ = listening;
        var runner = new RecordingRunner();
        var pipe = PipeName();
        DeveloperTools.SetupDevToolsFor(Application.Current!, new DeveloperToolsOptions
        {
            Runner = runner, Protocol = new NamedPipeDeveloperToolsProtocol(pipe), ApplicationName = "Tray app", EnableDiscovery = true,
        });
        var window = new Window();
        window.Show();

        // F12 is the gesture that activates the tools. The runner only records the command line it
        // is asked to run, and the app also sends those arguments over the pipe.
        window.KeyPress(Key.F12, RawInputModifiers.None, PhysicalKey.F12, null);
        var args = await nextActivation();

        var started = Assert.Single(runner.Runs);
        // The recorded command line and the piped arguments must match, apart from surrounding
        // spaces.
        Assert.Equal(started.Trim(), string.Join(' ', args).Trim());
        Assert.Contains($"--named-pipe {pipe}", started);
        // args[2] is used as the session id. The same index is compared with the HTTP session's id
        // further down.
        await using var tools = await ConnectTools(pipe, args[2]);
        var product = await tools.Target.GetProduct();
        // The product answer carries the ApplicationName option, the framework, this process's id
        // and the entry assembly's version, so the connected tools are talking to this very
        // process.
        Assert.Equal(("Tray app", "Avalonia", Environment.ProcessId, System.Reflection.Assembly.GetEntryAssembly()!.GetName().Version!.ToString()),
            (product.ProductName, product.Framework.Framework, (int)product.Process.ProcessId, product.EntryAssembly.Version));
        Assert.Contains("GetProduct", (await tools.Target.GetCapabilities()).Services["ITargetService"]);
        window.Close();

        // A discovering tool asks this process to connect to its HTTP port.
        var port = FreePort();
        // RunContinuationsAsynchronously keeps the awaiting test code off the thread that raises
        // SessionStarted.
        var httpStarted = new TaskCompletionSource<Session>(TaskCreationOptions.RunContinuationsAsynchronously);
        using var server = new HttpStreamingServer(port);
        server.SessionStarted += (id, transport) => httpStarted.TrySetResult(new Session(id, transport));
        var reply = new byte[4];
        // The discovery pipe name ends with this process's id, so a tool can address one
        // particular process.
        await using (var discovery = new NamedPipeClientStream(".", $"{DiagnosticsConsts.DiscoveryPipePrefix}_{Environment.ProcessId}"))
        {
            await discovery.ConnectAsync(TestContext.Current.CancellationToken);
            // The request is two leading bytes followed by the port as four bytes in the machine's
            // byte order.
            await discovery.WriteAsync((byte[])[1, 1, .. BitConverter.GetBytes(port)], TestContext.Current.CancellationToken);
            await discovery.ReadExactlyAsync(reply, TestContext.Current.CancellationToken);
        }
        await using var httpTools = await httpStarted.Task.WaitAsync(Wait);
        // Connecting over HTTP makes the app send a second activation, this one naming the port.
        args = await nextActivation();

        // The four reply bytes read back as this process's id.
        Assert.Equal(Environment.ProcessId, BitConverter.ToInt32(reply));
        Assert.Equal(("Tray app", httpTools.Id), ((await httpTools.Target.GetProduct()).ProductName, args[2]));
        Assert.Contains($"--http-port {port}", string.Join(' ', args));
    }

    [AvaloniaFact]
    public async Task Missing_tool_fails_the_activation_and_opens_the_install_window()
    {
        InstallWindow? opened = null;
        using var handler = Window.WindowOpenedEvent.AddClassHandler<InstallWindow>((window, _) => opened = window);
        var manager = Manager();
        var protocol = new NamedPipeDeveloperToolsProtocol(PipeName());

        // With a path that does not exist, the manager's own ActivateAsync throws
        // DevToolsNotFoundException to the caller.
        await Assert.ThrowsAsync<DevToolsNotFoundException>(() => manager.ActivateAsync(protocol,
            new ExecutablePathDeveloperToolsRunner("/nonexistent/cynonor-diag-tool", false), CancellationToken.None));
        // DeveloperTools.ActivateAsync does not throw for an unknown dotnet tool. The only sign of
        // the failure is the install window, caught by the class handler above.
        await DeveloperTools.ActivateAsync(manager, protocol, new DotNetToolDeveloperToolsRunner("cynonor-diag-no-such-tool", false));

        Assert.NotNull(opened);
        Assert.Contains("dotnet tool install --global", InstallWindow.DevToolsInstallCommand);
        opened.Close();
    }

    [AvaloniaFact]
    public async Task Tools_that_never_take_the_arguments_fail_the_activation_and_open_the_error_window()
    {
        ErrorWindow? opened = null;
        using var handler = Window.WindowOpenedEvent.AddClassHandler<ErrorWindow>((window, _) => opened = window);
        // The recording runner starts nothing that could take the arguments, so the handover can
        // only time out. The 100 ms timeout keeps that wait short.
        var manager = Manager(options: new DiagnosticsConnectionManagerOptions { PipeName = PipeName(), PipeArgumentsTimeout = TimeSpan.FromMilliseconds(100) });

        await DeveloperTools.ActivateAsync(manager, new NamedPipeDeveloperToolsProtocol(PipeName()), new RecordingRunner());

        // The error window exposes the name of the exception type it reports.
        Assert.Equal(nameof(DevToolsUnreachableException), opened!.Type);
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

        // ApplySettings reads each setting through the lookup and returns new options. The options
        // passed in stay unchanged, as the false ConnectOnStartup shows.
        var applied = DeveloperTools.ApplySettings(options, settings.GetValueOrDefault);
        Assert.Equal((true, false), (applied.ConnectOnStartup, options.ConnectOnStartup));
        Assert.Equal(new NamedPipeDeveloperToolsProtocol("cynonor-diag-settings"), applied.Protocol);
        Assert.IsType<NoOpDeveloperToolsRunner>(applied.Runner);

        // Once an HTTP port is set, the HTTP protocol wins even though the pipe name setting is
        // still present. The timeout is read as seconds, so "5" gives five seconds.
        settings[DiagnosticsConsts.Env.ProtocolHttpPort] = "29500";
        settings[DiagnosticsConsts.Env.ProtocolHttpTimeout] = "5";
        // A runner value other than none is taken as an executable path.
        settings[DiagnosticsConsts.Env.DevToolsRunner] = "/opt/tools/devtools";
        applied = DeveloperTools.ApplySettings(options, settings.GetValueOrDefault);
        Assert.Equal(new HttpDeveloperToolsProtocol(new Uri("http://localhost:29500/"), TimeSpan.FromSeconds(5)), applied.Protocol);
        Assert.Equal(new ExecutablePathDeveloperToolsRunner("/opt/tools/devtools", false), applied.Runner);
    }
}
