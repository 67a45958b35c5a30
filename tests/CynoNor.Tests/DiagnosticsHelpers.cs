/*
 * Builds both ends of a diagnostics connection for the tests: the app-side connection factory and
 * connection manager, and the tools-side named-pipe session, in-process proxy and activation
 * listener. It also provides a runner and a logger that record what they receive. Every wait here
 * times out after the one Wait span, so a test whose message never comes fails instead of hanging.
 * Manager gives each call its own temporary user data folder unless an environment is passed in,
 * so tests share a single-instance lock only when they share that environment.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading.Channels;
using Avalonia;
using Avalonia.Reactive;
using CoreRPC;
using CynoNor.DiagnosticsProtocol.Protocol;
using CynoNor.DiagnosticsProtocol.Serialization;
using CynoNor.DiagnosticsSupport;
using CynoNor.DiagnosticsSupport.Messaging;
using CynoNor.DiagnosticsSupport.Protocol;
using DevTools;

namespace CynoNor.Tests;

/// <summary>
/// The app side as DeveloperTools joins it, the tools side as the DevTools stand-in does.
/// </summary>
internal static class DiagnosticsHelpers
{
    /// <summary>
    /// Upper bound for ConnectTools, the function that ListenForActivations returns, and
    /// ServiceTests.First; twenty seconds each.
    /// </summary>
    public static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);
    /// <summary>
    /// One engine serves every InProcessService proxy. It uses the same checked-in serializer
    /// context as RpcTests and JsonContextTests.
    /// </summary>
    private static readonly Engine s_engine = new(new SystemTextJsonMethodCallSerializer(DevToolsSourceGenerationContext.Default), RpcClientContext.Instance);

    /// <summary>
    /// The "N" format gives 32 hex digits without dashes, and the range keeps the first 12, so each
    /// test gets a fresh pipe name.
    /// </summary>
    public static string PipeName() => "cynonor-diag-test-" + Guid.NewGuid().ToString("N")[..12];

    /// <summary>
    /// Major, minor and build of the protocol version, one byte each and in that order;
    /// ConnectTools sends them when it opens the pipe.
    /// </summary>
    public static byte[] VersionBytes =>
        [(byte)DiagnosticsConsts.ProtocolVersion.Major, (byte)DiagnosticsConsts.ProtocolVersion.Minor, (byte)DiagnosticsConsts.ProtocolVersion.Build];

    /// <summary>
    /// Reads Application.Current with !, so it is meant for tests that run inside the headless
    /// Avalonia app.
    /// </summary>
    public static CoreRpcDiagnosticsConnectionFactory Factory(DiagnosticLogger? logger = null) =>
        DeveloperTools.CreateConnectionFactory(Application.Current!, "Test app", null, logger);

    /// <summary>
    /// Default options come from a new options object; the lock lives in the given environment's
    /// user data folder, or in a new temporary folder per call.
    /// </summary>
    public static DiagnosticsConnectionManager Manager(DiagnosticLogger? logger = null, DiagnosticsConnectionManagerOptions? options = null,
        ApplicationEnvironment? environment = null) =>
        new(options ?? new DiagnosticsConnectionManagerOptions(), Factory(logger),
            new SingleInstanceLock(environment ?? new ApplicationEnvironment { UserDataFolder = Directory.CreateTempSubdirectory("cynonor-diag-").FullName }),
            logger);

    /// <summary>
    /// Each activation's arguments that the app hands the running tools over the given pipe, in turn.
    /// </summary>
    public static Func<Task<string[]>> ListenForActivations(string appId, out IDisposable listening)
    {
        // Unbounded, so TryWrite in the observer succeeds for every activation, even ones that
        // arrive before the test reads them.
        var activations = Channel.CreateUnbounded<string[]>();
        // The caller owns the returned subscription and ends the listening by disposing it.
        listening = new NamedPipeMessaging(appId).ListenForArguments().Subscribe(new AnonymousObserver<string[]>(args => activations.Writer.TryWrite(args)));
        // Each call reads the next activation in arrival order and throws a TimeoutException if
        // none arrives within Wait.
        return () => activations.Reader.ReadAsync().AsTask().WaitAsync(Wait);
    }

    public static async Task<Session> ConnectTools(string pipe, string sessionId = "tools")
    {
        // The token bounds only the connect; it is disposed once the transport has been returned.
        using var timeout = new CancellationTokenSource(Wait);
        return new Session(sessionId, await NamedPipeClientTransport.ConnectAsync(pipe, VersionBytes, int.MaxValue, timeout.Token));
    }

    /// <summary>
    /// The tools' proxy of a service over an in-process transport, by default the latest one started.
    /// </summary>
    public static T InProcessService<T>(InProcessClientTransport? transport = null) where T : class =>
        s_engine.CreateProxy<T>(transport ?? InProcessClientTransport.CurrentTransport!, new AvaloniaTargetNameExtractor());

    public static int FreePort()
    {
        // Port 0 lets the system choose a free loopback port, which is read back from the bound
        // endpoint.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        // Stopped right away so the caller can bind the port itself.
        listener.Stop();
        return port;
    }
}

/// <summary>
/// Records what it was asked to start; waits for Release when given a gate.
/// </summary>
internal sealed record RecordingRunner(TaskCompletionSource? Gate = null) : DeveloperToolsRunner
{
    /// <summary>
    /// RunAsync appends under a lock on this list, since runs may come from other threads.
    /// </summary>
    public List<string> Runs { get; } = [];

    protected internal override Task RunAsync(string args, CancellationToken cancellationToken)
    {
        lock (Runs)
            Runs.Add(args);
        // With a gate, the run stays pending until the test completes the gate; without one it
        // finishes at once.
        return Gate?.Task ?? Task.CompletedTask;
    }
}

/// <summary>
/// Keeps each message at every level as its formatted text; the exception passed to Error is not
/// stored.
/// </summary>
internal sealed class RecordingLogger : DiagnosticLogger
{
    public List<string> Lines { get; } = [];

    private void Add(FormattableString message)
    {
        lock (Lines)
            Lines.Add(message.ToString());
    }

    public override void Verbose(FormattableString message) => Add(message);
    public override void Debug(FormattableString message) => Add(message);
    public override void Info(FormattableString message) => Add(message);
    public override void Warning(FormattableString message) => Add(message);
    public override void Error(Exception? exception, FormattableString message) => Add(message);

    /// <summary>
    /// Counts lines that contain the text as an ordinal, case-sensitive substring, under the same
    /// lock that Add uses.
    /// </summary>
    public int Count(string text)
    {
        lock (Lines)
            return Lines.Count(l => l.Contains(text));
    }
}
