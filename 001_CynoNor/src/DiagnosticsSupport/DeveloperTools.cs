using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Reactive;
using Avalonia.Threading;
using CynoNor.DiagnosticsProtocol.Application;
using CynoNor.DiagnosticsProtocol.Composition;
using CynoNor.DiagnosticsProtocol.Debugger;
using CynoNor.DiagnosticsProtocol.Profiler;
using CynoNor.DiagnosticsProtocol.Protocol;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Serialization;
using CynoNor.DiagnosticsProtocol.Target;
using CynoNor.DiagnosticsProtocol.Visual;
using CynoNor.DiagnosticsProtocol.Tree;
using CynoNor.DiagnosticsSupport.Avalonia;
using CynoNor.DiagnosticsSupport.Avalonia.Controls;
using CynoNor.DiagnosticsSupport.Avalonia.Handlers;
using CynoNor.DiagnosticsSupport.Avalonia.TopLevelGroups;
using CynoNor.DiagnosticsSupport.Discovery;
using CynoNor.DiagnosticsSupport.Protocol;
using CynoNor.DiagnosticsSupport.Services;
using Env = CynoNor.DiagnosticsProtocol.Protocol.DiagnosticsConsts.Env;

namespace CynoNor.DiagnosticsSupport;

/// <summary>
/// Attaches the developer tools to an Avalonia application.
/// </summary>
public static class DeveloperTools
{
    private static int s_attached;

    /// <summary>
    /// Attaches the developer tools to the application, once per process (later calls do nothing):
    /// the options' gesture (F12) on any of its windows starts the tools if needed and connects to
    /// them. Call it from the application's Initialize or OnFrameworkInitializationCompleted. The
    /// settings named in DiagnosticsConsts.Env, where set, override the options.
    /// </summary>
    public static void SetupDevToolsFor<T>(T application, DeveloperToolsOptions? options = null) where T : Application
    {
        // A process that makes its application again (a headless test host does) keeps the first attachment.
        if (Interlocked.Exchange(ref s_attached, 1) != 0)
            return;
        options = ApplySettings(options ?? new DeveloperToolsOptions(), Environment.GetEnvironmentVariable);
        var logger = options.DiagnosticLogger ?? AvaloniaDiagnosticLogger.TryCreate();
        var appName = options.ApplicationName ?? typeof(T).FullName ?? typeof(T).Name;

        var factory = CreateConnectionFactory(application, appName, new AvaloniaSynchronizationContext(), logger, options.GetLoggerObservable());
        var manager = new DiagnosticsConnectionManager(
            new DiagnosticsConnectionManagerOptions { WaitForDebugger = options.WaitForDebugger },
            factory, new SingleInstanceLock(new ApplicationEnvironment()), logger);
        DiagnosticsConnectionManager.Instance = manager;
        manager.DestructiveException += (_, e) => Dispatcher.UIThread.Post(() => ShowError(e!));

        var protocol = options.Protocol ?? (NamedPipeDeveloperToolsProtocol.IsSupported
            ? new NamedPipeDeveloperToolsProtocol($"{DiagnosticsConsts.DevToolsAppId}.{Environment.ProcessId}")
            : Http(DiagnosticsConsts.DefaultHttpPort, null));
        // In-process tools share this process, so nothing is started for them.
        var runner = protocol is InProcessDeveloperToolsProtocol ? DeveloperToolsRunner.Local : options.Runner ?? DeveloperToolsRunner.Default;

        if (options.Gesture is { } gesture)
            InputElement.KeyDownEvent.AddClassHandler<TopLevel>((topLevel, e) =>
            {
                if (!gesture.Matches(e))
                    return;
                e.Handled = true;
                _ = ActivateAsync(manager, protocol, runner);
            });

        if (options.EnableDiscovery && DiscoveryClient.IsAvailable)
        {
            var discovery = new DiscoveryClient(
                () => new DiscoveryClientInfo(appName, Process.GetCurrentProcess().ProcessName, Environment.ProcessId),
                DiagnosticsConsts.DiscoveryPipePrefix);
            discovery.ConnectionRequested.Subscribe(new AnonymousObserver<DiscoveryConnectionRequest>(request =>
                Dispatcher.UIThread.Post(() => _ = ActivateAsync(manager,
                    request.HttpPort is { } port ? Http(port, null) : protocol, runner))));
            discovery.Start();
        }

        if (options.AutoConnectFromDesignMode && DesignMode.IsDesignModeEnabled)
            Task.Run(() => manager.ActivateAsync(protocol, runner, CancellationToken.None)).GetAwaiter().GetResult();
        else if (options.ConnectOnStartup)
            Dispatcher.UIThread.Post(() => _ = ActivateAsync(manager, protocol, runner));
    }

    /// <summary>
    /// Connections whose calls reach the application's handlers, run on the given (UI) context.
    /// </summary>
    internal static CoreRpcDiagnosticsConnectionFactory CreateConnectionFactory(Application application, string appName,
        SynchronizationContext? uiContext, DiagnosticLogger? logger, ILoggerObservable[]? loggers = null)
    {
        var selector = new DiagnosticsTargetSelector();
        RegisterHandlers(selector, application, appName, logger, loggers ?? []);
        return new CoreRpcDiagnosticsConnectionFactory(selector, RpcClientContext.Instance,
            DevToolsSourceGenerationContext.Default, uiContext, logger);
    }

    /// <summary>
    /// The services the developer tools can call, one handler each.
    /// </summary>
    private static void RegisterHandlers(DiagnosticsTargetSelector selector, Application application, string appName, DiagnosticLogger? logger, ILoggerObservable[] loggers)
    {
        // Shared by the handlers: values to protocol variants and back, and the application's top levels.
        var converter = new AvnRuntimeObjectConverter(new VariantConverter(new AvnFrameworkVariantConverter()));
        var topLevelGroup = new AvaloniaApplicationTopLevelGroup(application);
        var framework = new FrameworkInformation("Avalonia", typeof(Application).Assembly.GetName().Version!);
        selector.Register<ITargetService, TargetHandler>(
            new TargetHandler(() => appName, framework, SupportedFrameworkCompatibility.Any, selector));
        selector.Register<ITreeService, TreeHandler>(new TreeHandler(
            [new AvaloniaElementTree(topLevelGroup, ElementTreeKind.Logical), new AvaloniaElementTree(topLevelGroup, ElementTreeKind.Visual)],
            new OverlayInspectListener()));
        // Avalonia's properties win over the CLR properties of the same name.
        selector.Register<IRuntimeService, RuntimeHandler>(new RuntimeHandler(converter, [new AvaloniaPropertyHandler(), new ClrPropertyHandler()], logger));
        selector.Register<IVisualService, VisualHandler>(new VisualHandler(converter));
        // Breakpoints that log reach the tools through the application's log stream.
        var debugger = new DebuggerHandler();
        selector.Register<IDebuggerService, DebuggerHandler>(debugger);
        selector.Register<IApplicationService, ApplicationHandler>(new ApplicationHandler(application, topLevelGroup, converter, [.. loggers, debugger]));
        selector.Register<IPerformanceService, PerformanceHandler>(new PerformanceHandler(converter));
        selector.Register<ICompositionService, CompositionHandler>(new CompositionHandler());
    }

    /// <summary>
    /// Connects, and tells the user when that fails: InstallWindow when the tools are not
    /// installed, ErrorWindow for any other failure.
    /// </summary>
    internal static async Task ActivateAsync(DiagnosticsConnectionManager manager, DeveloperToolsProtocol protocol, DeveloperToolsRunner runner)
    {
        try
        {
            await manager.ActivateAsync(protocol, runner, CancellationToken.None);
        }
        catch (DevToolsNotFoundException)
        {
            new InstallWindow().Show();
        }
        catch (DiagnosticsActivationException e)
        {
            ShowError(e);
        }
    }

    private static void ShowError(Exception exception) =>
        new ErrorWindow(exception, exception.InnerException?.ToString()).Show();

    private static HttpDeveloperToolsProtocol Http(int port, string? timeoutSeconds) =>
        new(new Uri($"http://localhost:{port}/"), TimeSpan.FromSeconds(int.TryParse(timeoutSeconds, out var seconds) ? seconds : 30));

    /// <summary>
    /// A copy of the options with the settings applied. The runner setting is "global" (the .NET
    /// global tool), "local" (the .NET local tool), "bundle" (the macOS app bundle), "none", or the
    /// path of an executable; a pipe name or an HTTP port picks the protocol (the port wins).
    /// </summary>
    internal static DeveloperToolsOptions ApplySettings(DeveloperToolsOptions options, Func<string, string?> setting)
    {
        options = options with { };
        if (IsOn(setting(Env.DevToolsAutoConnect)))
            options.ConnectOnStartup = true;
        if (IsOn(setting(Env.EnableDiscovery)))
            options.EnableDiscovery = true;
        if (setting(Env.DevToolsRunner) is { Length: > 0 } runner)
            options.Runner = runner switch
            {
                "global" => new DotNetToolDeveloperToolsRunner(InstallWindow.DevToolsToolName, false),
                "local" => new DotNetLocalToolDeveloperToolsRunner(InstallWindow.DevToolsToolName, false),
                "bundle" => new AppleBundleDeveloperToolsRunner(DiagnosticsConsts.DevToolsAppId),
                "none" => new NoOpDeveloperToolsRunner(),
                _ => new ExecutablePathDeveloperToolsRunner(runner, false),
            };
        if (setting(Env.ProtocolPipeName) is { Length: > 0 } pipe)
            options.Protocol = new NamedPipeDeveloperToolsProtocol(pipe);
        if (int.TryParse(setting(Env.ProtocolHttpPort), out var port))
            options.Protocol = Http(port, setting(Env.ProtocolHttpTimeout));
        return options;
    }

    private static bool IsOn(string? value) => value is "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
}
