/*
 * Builds diagnostics connections that serve requests through one CoreRPC engine, which the
 * constructor creates from the JSON serializer context and the client context. Every start method
 * first gets a new request handler and the target handler from the selector, then attaches a
 * transport. The transport is one of three: an in-process transport installed as current, a
 * named-pipe host listening with a version handshake, or an HTTP streaming host retried until it
 * connects or the token is cancelled. The result is wrapped in a connection that owns the
 * transport's disposable and the handler, forwards the target's disconnecting notice and raises
 * its own Disconnected event once.
 */
using CynoNor.DiagnosticsProtocol;
using CynoNor.DiagnosticsProtocol.Protocol;
using CynoNor.DiagnosticsProtocol.Serialization;
using CynoNor.DiagnosticsProtocol.Target;
using CynoNor.DiagnosticsProtocol.Tree;
using CynoNor.DiagnosticsSupport.Protocol.Transport;
using CynoNor.DiagnosticsSupport.Services;
using CoreRPC;
using CoreRPC.Routing;
using CoreRPC.Transport;
using CoreRPC.Transport.NamedPipe;
using System.Text.Json.Serialization;
using System.Threading;

namespace CynoNor.DiagnosticsSupport.Protocol;

/// <summary>
/// Creates diagnostic connections over various transports using CoreRPC directly.
/// </summary>
internal class CoreRpcDiagnosticsConnectionFactory : IDiagnosticsConnectionFactory
{
    /// <summary>
    /// Shared by every handler pair the factory creates, so all connections use the same serializer
    /// and client context.
    /// </summary>
    private readonly CoreRPC.Engine _engine;
    private readonly DiagnosticsTargetSelector _targetSelector;
    private readonly SynchronizationContext? _synchronizationContext;
    private readonly DiagnosticLogger? _logger;

    public CoreRpcDiagnosticsConnectionFactory(
        DiagnosticsTargetSelector targetSelector,
        RpcClientContext rpcClientContext,
        JsonSerializerContext jsonSerializerContext,
        SynchronizationContext? synchronizationContext,
        DiagnosticLogger? logger = null)
    {
        _targetSelector = targetSelector;
        _synchronizationContext = synchronizationContext;
        _logger = logger;
        _engine = new Engine(
            new SystemTextJsonMethodCallSerializer(jsonSerializerContext),
            rpcClientContext);
    }

    /// <summary>
    /// Creates a request handler backed by the target selector.
    /// </summary>
    private (IRequestHandler handler, TargetHandler targetHandler) CreateHandlerPair()
    {
        // An error handler is built only when a logger was given; otherwise null is passed to the
        // engine.
        var errorHandler = _logger == null ? null : new ErrorHandlerWrapper(_logger);

        var handler = _engine.CreateRequestHandler(
            _targetSelector,
            interceptor: null,
            _synchronizationContext,
            errorHandler: errorHandler);

        // The selector's target for the target-service interface is cast to the concrete handler
        // type, which the connection needs for pings and its disconnecting event; any other
        // implementation makes this cast throw InvalidCastException.
        var targetHandler = (TargetHandler) _targetSelector.GetTarget<ITargetService>(null);

        return (handler, targetHandler);
    }

    private class ErrorHandlerWrapper(DiagnosticLogger logger) : IRequestErrorHandler
    {
        string IRequestErrorHandler.HandleError(Exception exception)
        {
            // Cancellation exceptions skip the log, but every exception, logged or not, is
            // returned as its full ToString text.
            if (exception is not OperationCanceledException)
            {
                logger.Error(exception, $"Unhandled request error");
            }

            return exception.ToString();
        }
    }

    public IDiagnosticsConnection StartInProcess(string sessionId)
    {
        var (handler, targetHandler) = CreateHandlerPair();

        var transport = new InProcessClientTransport(handler, _synchronizationContext);
        // Installing the transport as current returns a disposable that the connection disposes on
        // shutdown; no disconnect hooks are passed, so only DisposeAsync raises Disconnected here.
        var transportDisposable = transport.InstallAsCurrent();

        return new CoreRpcConnection(sessionId, targetHandler, handler, transportDisposable);
    }

    public IDiagnosticsConnection StartNamedPipes(string sessionId, string pipeName)
    {
        var (handler, targetHandler) = CreateHandlerPair();

        var version = DiagnosticsConsts.ProtocolVersion;
        // The handshake payload is the protocol version's Major, Minor and Build parts, one byte
        // each; version 1.2.3 gives the bytes 1, 2, 3.
        var versionBytes = new[] { (byte) version.Major, (byte) version.Minor, (byte) version.Build };
        var host = new NamedPipeHost(
            handler,
            preserveClientMaxReceivedMessageSize: true,
            handshakePayload: versionBytes);

        var cts = new CancellationTokenSource();
        // Disposing the connection cancels the token passed to StartListening; the host object is
        // handed on only as the sender for the Disconnected hooks.
        var disposable = Disposable.Create(() => cts.Cancel());

        host.StartListening(pipeName, cts.Token);

        return new CoreRpcConnection(
            sessionId,
            targetHandler,
            handler,
            disposable,
            host,
            addDisconnectedHandler: (s, conn) => ((NamedPipeHost) s).Disconnected += conn.RaiseDisconnected,
            removeDisconnectedHandler: (s, conn) => ((NamedPipeHost) s).Disconnected -= conn.RaiseDisconnected);
    }

    public async Task<IDiagnosticsConnection> StartHttpPollingAsync(string sessionId, Uri uri,
        CancellationToken token)
    {
        var appServerPath = new Uri("av-app://?sessionId=" + sessionId);
        var transport = new HttpClientStreamingTargetHost(
            uri,
            appServerPath,
            sessionId,
            DiagnosticsConsts.ProtocolVersion,
            _logger);

        var (handler, targetHandler) = CreateHandlerPair();

        try
        {
            // Every attempt reuses the same transport and handler pair; a failed attempt waits one
            // second, then logs the exception message and loops.
            while (!token.IsCancellationRequested)
            {
                try
                {
                    await transport.StartListeningAsync(handler, token);

                    return new CoreRpcConnection(sessionId, targetHandler, handler,
                        Disposable.Create(() => transport.Dispose()),
                        transport, 
                        addDisconnectedHandler: (s, conn) => ((HttpClientStreamingTargetHost) s).Disconnected += conn.RaiseDisconnected,
                        removeDisconnectedHandler: (s, conn) => ((HttpClientStreamingTargetHost) s).Disconnected -= conn.RaiseDisconnected);
                }
                catch (Exception ex)
                {
                    // The delay observes the token, so cancellation during the wait throws out of
                    // this catch into the outer one, which logs a timeout and rethrows.
                    await Task.Delay(TimeSpan.FromSeconds(1), token);
                    _logger?.Warning($@"Failed to connect to server: {uri}. Retrying... {ex.Message}");
                }
            }
        }
        catch (OperationCanceledException)
        {
            _logger?.Warning($@"Failed to connect to server: timeout reached.");
            throw;
        }

        // Reached only when the loop finds the token cancelled at its check without any exception
        // having been thrown.
        throw new DevToolsUnreachableException();
    }

    /// <summary>
    /// Simple connection wrapper that owns the handler and transport lifecycle.
    /// </summary>
    private class CoreRpcConnection : IDiagnosticsConnection
    {
        private readonly TargetHandler _targetHandler;
        private readonly IDisposable _transportDisposable;
        private readonly object? _transportState;
        private readonly IRequestHandler _handler;
        private readonly Action<object?, CoreRpcConnection>? _removeDisconnectedHandler;
        private bool _disposed;
        /// <summary>
        /// Stays 0 until the first RaiseDisconnected call; the atomic exchange to 1 lets
        /// Disconnected fire once even if the transport and DisposeAsync both raise it.
        /// </summary>
        private int _disconnectedRaised;

        public CoreRpcConnection(
            string sessionId,
            TargetHandler targetHandler,
            IRequestHandler handler,
            IDisposable transportDisposable,
            object? transportState = null,
            Action<object?, CoreRpcConnection>? addDisconnectedHandler = null,
            Action<object?, CoreRpcConnection>? removeDisconnectedHandler = null)
        {
            _targetHandler = targetHandler;
            _transportDisposable = transportDisposable;
            _transportState = transportState;
            _handler = handler;
            _removeDisconnectedHandler = removeDisconnectedHandler;
            SessionId = sessionId;

            // The transport hook added here is removed in DisposeAsync, before the final
            // Disconnected is raised.
            addDisconnectedHandler?.Invoke(transportState, this);
            targetHandler.OnDisconnecting += RaiseDisconnecting;
        }

        public event EventHandler? Disconnecting;
        public event EventHandler<Exception?>? Disconnected;

        public string SessionId { get; }
        public bool IsDisconnected { get; private set; }

        public Task<PingPongMessage> PingServer(PingPongMessage ping, CancellationToken cancellationToken)
        {
            return _targetHandler.SendPingServer(ping, cancellationToken);
        }

        public async ValueTask DisposeAsync()
        {
            if (_disposed) return;
            _disposed = true;

            // Hooks are removed first, then Disconnected is raised with a null exception (a no-op
            // if the transport already raised it), and only then are the transport disposable and
            // the request handler released.
            _targetHandler.OnDisconnecting -= RaiseDisconnecting;
            _removeDisconnectedHandler?.Invoke(_transportState, this);
            RaiseDisconnected(this, null);

            _transportDisposable.Dispose();
            await _handler.DisposeAsync();
        }

        public void RaiseDisconnected(object? sender, Exception? e)
        {
            // Set on every call, before the once-only check, so it reads true even when the event
            // was already raised.
            IsDisconnected = true;
            if (Interlocked.Exchange(ref _disconnectedRaised, 1) != 0) return;
            Disconnected?.Invoke(this, e);
        }

        private void RaiseDisconnecting(object? sender, EventArgs e) => Disconnecting?.Invoke(this, e);
    }
}
