// STAND-IN code: one app connected to the external developer-tools program, and the services the
// tools call on it, made from 001's protocol interfaces and CoreRPC engine.
using Avalonia.Reactive;
using CoreRPC;
using CynoNor.DiagnosticsProtocol.Protocol;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Serialization;
using CynoNor.DiagnosticsProtocol.Target;
using CynoNor.DiagnosticsProtocol.Tree;

namespace DevTools;

internal sealed class Session : IAsyncDisposable
{
    private static readonly Engine s_engine = new(
        new SystemTextJsonMethodCallSerializer(DevToolsSourceGenerationContext.Default), RpcClientContext.Instance);
    private static readonly AvaloniaTargetNameExtractor s_names = new();

    private readonly IDisposable _pongs;

    public Session(string id, FramedClientTransport transport)
    {
        Id = id;
        Transport = transport;
        Target = Service<ITargetService>();
        Tree = Service<ITreeService>();
        Runtime = Service<IRuntimeService>();
        // The app pings to see whether the tools are still there; each ping is answered.
        _pongs = Target.PingServer().Subscribe(new AnonymousObserver<PingPongMessage>(ping => _ = Target.PongClient(ping), _ => { }));
    }

    public string Id { get; }
    public FramedClientTransport Transport { get; }
    public ITargetService Target { get; }
    public ITreeService Tree { get; }
    public IRuntimeService Runtime { get; }

    /// <summary>
    /// A proxy of one of the app's services, named as the app registers it.
    /// </summary>
    public T Service<T>() where T : class => s_engine.CreateProxy<T>(Transport, s_names);

    /// <summary>
    /// Tells the app the tools are leaving, then closes the transport.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        try
        {
            await Target.NotifyDisconnect().WaitAsync(TimeSpan.FromSeconds(2));
        }
        catch (Exception)
        {
            // The app may be gone already.
        }
        _pongs.Dispose();
        Transport.Dispose();
    }
}
