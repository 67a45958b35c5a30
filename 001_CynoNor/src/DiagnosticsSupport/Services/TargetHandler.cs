/*
 * Serves the target's side of the protocol. It describes the running product (process, entry
 * assembly, diagnostics library, framework and platform), reports the supported services, and
 * echoes client pings. Server pings run the other way as a request and reply matched by tag:
 * SendPingServer records a pending completion, pushes the ping to PingServer subscribers, and
 * waits until PongClient delivers the reply with the same tag. NotifyDisconnect only raises
 * OnDisconnecting for in-process listeners.
 */
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using CynoNor.DiagnosticsProtocol;
using CynoNor.DiagnosticsProtocol.Protocol;
using CynoNor.DiagnosticsProtocol.Target;
using CynoNor.DiagnosticsSupport.Protocol;

namespace CynoNor.DiagnosticsSupport.Services;

internal class TargetHandler : ITargetService
{
    private readonly Func<string> _appName;
    private readonly FrameworkInformation _frameworkInformation;
    private readonly SupportedFrameworkCompatibility _frameworkCompatibility;
    private readonly DiagnosticsTargetSelector _targetSelector;
    /// <summary>
    /// When set, this replaces the real process id in the reported process information.
    /// </summary>
    private readonly int? _processIdOverride;

    private readonly ObserversList<PingPongMessage> _pingServerObservers = new();
    /// <summary>
    /// Keyed by ping tag; an entry exists only while SendPingServer is awaiting that tag.
    /// </summary>
    private readonly Dictionary<string, TaskCompletionSource<PingPongMessage>> _pendingServerPing = new();

    internal event EventHandler? OnDisconnecting;

    public TargetHandler(Func<string> appName, FrameworkInformation frameworkInformation, SupportedFrameworkCompatibility frameworkCompatibility, DiagnosticsTargetSelector targetSelector, int? processIdOverride = null)
    {
        _appName = appName;
        _frameworkInformation = frameworkInformation;
        _frameworkCompatibility = frameworkCompatibility;
        _targetSelector = targetSelector;
        _processIdOverride = processIdOverride;
    }
        
    /// <summary>
    /// If a process query throws, as ProcessName does on the browser, the code falls back to a
    /// placeholder name with id 0 and no start time. The start time is read only on Windows, Linux
    /// and macOS. First() throws if this assembly has no informational version attribute.
    /// </summary>
    public Task<ProductInformation> GetProduct()
    {
        var appBaseDirectory = AppContext.BaseDirectory;
        
        ProcessInformation processInformation;
        try
        {
            var process = Process.GetCurrentProcess();
            processInformation = new ProcessInformation(
                process.ProcessName,
                _processIdOverride ?? process.Id,
                null)
            {
                AppBaseDirectory = appBaseDirectory
            };

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ||
                RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ||
                RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                processInformation = processInformation with { StartTimeUtc = process.StartTime.ToUniversalTime() };
            }
        }
        catch (Exception)
        {
            if (OperatingSystem.IsBrowser())
            {
                processInformation = new ProcessInformation("Browser", 0, null); // Process.ProcessName -> not supported
            }
            else
            {
                processInformation = new ProcessInformation("Unknown", 0, null);
            }
        }
        
        // The entry assembly can be null, in which case no entry assembly information is sent. A
        // missing name or version falls back to fixed text.
        var entryAssembly = Assembly.GetEntryAssembly();
        var entryAssemblyInformation = entryAssembly is not null 
            ? new EntryAssemblyInformation(
                entryAssembly.GetName().Name ?? "reflection",
                entryAssembly.GetName().Version?.ToString() ?? "0.0.0",
                entryAssembly.GetCustomAttribute<TargetFrameworkAttribute>()?.FrameworkDisplayName,
                entryAssembly.GetCustomAttribute<AssemblyConfigurationAttribute>()?.Configuration)
            : null;

        var diagnosticLibraryInformation = new DiagnosticLibraryInformation(
            typeof(TargetHandler).Assembly.GetCustomAttributes<AssemblyInformationalVersionAttribute>()
                .First().InformationalVersion, DiagnosticsConsts.ProtocolVersion.ToString());
        
        if (_frameworkCompatibility != SupportedFrameworkCompatibility.Any) // Register only when it's important
        {
            diagnosticLibraryInformation = diagnosticLibraryInformation with
            {
                FrameworkCompatibility = new Dictionary<string, SupportedFrameworkCompatibility>
                {
                    [_frameworkInformation.Framework] = _frameworkCompatibility
                }
            };
        }
        
        return Task.FromResult(new ProductInformation(
            _appName(),
            GetTargetPlatform(),
            diagnosticLibraryInformation,
            entryAssemblyInformation,
            processInformation,
            _frameworkInformation));
    }

    public Task<TargetCapabilities> GetCapabilities()
    {
        var features = new TargetCapabilities()
        {
            Services = _targetSelector.GetSupportedMembers()
        };
        
        return Task.FromResult(features);
    }

    /// <summary>
    /// Echoes the client's ping with only the timestamp replaced by the current UTC time.
    /// </summary>
    public Task<PingPongMessage> PingClient(PingPongMessage ping)
    {
        return Task.FromResult(ping with { Timestamp = DateTime.UtcNow });
    }

    /// <summary>
    /// A tag that is already pending makes Add throw before anything is sent. The finally removes
    /// the entry after a pong, a cancellation or a failure, so a late pong for a cancelled tag
    /// finds no entry.
    /// </summary>
    internal async Task<PingPongMessage> SendPingServer(PingPongMessage ping, CancellationToken cancellationToken)
    {
        var resultSource = new TaskCompletionSource<PingPongMessage>();
        _pendingServerPing.Add(ping.Tag, resultSource);

        try
        {
            _pingServerObservers.OnNext(ping);
            return await resultSource.Task.WaitAsync(cancellationToken);
        }
        finally
        {
            _pendingServerPing.Remove(ping.Tag);
        }
    }
    
    public IObservable<PingPongMessage> PingServer()
    {
        return _pingServerObservers;
    }

    public Task PongClient(PingPongMessage pong)
    {
        // The indexer throws KeyNotFoundException for a tag with no waiting sender, such as one
        // already cancelled. SetResult resumes SendPingServer, whose finally removes the entry
        // again; removing a missing key only returns false.
        _pendingServerPing[pong.Tag].SetResult(pong);
        _pendingServerPing.Remove(pong.Tag);
        return Task.CompletedTask;
    }

    public Task NotifyDisconnect()
    {
        OnDisconnecting?.Invoke(this, EventArgs.Empty);
        return Task.CompletedTask;
    }

    /// <summary>
    /// The checks run in a fixed order and the first match wins. The last three use platform names
    /// created from strings, and anything unmatched reports unknown.
    /// </summary>
    private static string GetTargetPlatform()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            return "windows";
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            return "linux";
        if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            return "macos";
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Create("IOS")))
            return "ios";
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Create("BROWSER")))
            return "browser";
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Create("Android")))
            return "android";
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Create("Tizen"))) // Samsung TVs
            return "tizen";
        return "unknown";
    }
}
