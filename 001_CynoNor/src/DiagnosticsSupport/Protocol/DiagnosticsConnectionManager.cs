/*
 * Keeps at most one current diagnostics connection per DeveloperToolsProtocol and brings it up on
 * request. ActivateAsync takes the protocol's slot lock and reuses the current connection if a
 * ping round-trip succeeds. Otherwise it disposes that connection, may launch DevTools through a
 * runner, opens a new connection through the factory and then sends argument tokens over a named
 * pipe. Each slot holds the current connection pair, a cancellation source for the running
 * activation and a one-permit semaphore, while a separate semaphore serialises process startup
 * across all slots. Disconnect events clear and remove the owning slot, and a disconnect carrying
 * an exception is re-raised as DestructiveException.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using global::CynoNor.DiagnosticsProtocol;
using global::CynoNor.DiagnosticsProtocol.Protocol;
using global::CynoNor.DiagnosticsProtocol.Target;
using global::CynoNor.DiagnosticsSupport.Logging;
using global::CynoNor.DiagnosticsSupport.Messaging;
using global::CynoNor.DiagnosticsSupport.Protocol;
using global::CynoNor.Utilities;

namespace CynoNor.DiagnosticsSupport.Protocol;

internal record DiagnosticsConnectionManagerOptions
{
    /// <summary>
    /// Upper bound on the ping round-trip in CheckIfConnectionAlive; past it the existing
    /// connection counts as dead and is replaced.
    /// </summary>
    public TimeSpan ConnectionAliveTimeout { get; init; } = TimeSpan.FromSeconds(1);
    /// <summary>
    /// Applied to each pipe attempt separately, so with three attempts the worst case is about
    /// three times this plus two 100 ms delays.
    /// </summary>
    public TimeSpan PipeArgumentsTimeout { get; init; } = TimeSpan.FromSeconds(10);
    /// <summary>
    /// When true, ComputeArguments adds --wait-for-debugger to the arguments passed to both the
    /// runner and the pipe.
    /// </summary>
    public bool WaitForDebugger { get; init; }
    /// <summary>
    /// Used only by SendPipeArguments; the connection pipe of a NamedPipe protocol comes from the
    /// protocol itself.
    /// </summary>
    public string PipeName { get; init; } = DiagnosticsConsts.DevToolsAppId;
}

// Concurrency model: one ConnectionSlot (SemaphoreSlim + current connection pair) per DeveloperToolsProtocol.
internal sealed class DiagnosticsConnectionManager : IAsyncDisposable
{
    private DiagnosticsConnectionManagerOptions _options;
    private IDiagnosticsConnectionFactory _connectionFactory;
    private ISingleInstanceLock _devToolsSingleInstanceLock;
    private DiagnosticLogger _logger;
    /// <summary>
    /// Slots are created lazily by ActivateAsync and removed by DisposeAndRemoveSlot when their
    /// connection disconnects.
    /// </summary>
    private readonly ConcurrentDictionary<DeveloperToolsProtocol, ConnectionSlot> _slots;
    /// <summary>
    /// Shared by all slots, so two protocols activating at once cannot both peek the lock and run
    /// the runner in parallel.
    /// </summary>
    private readonly SemaphoreSlim _processStartupSemaphore;

    public DiagnosticsConnectionManager(
        DiagnosticsConnectionManagerOptions options,
        IDiagnosticsConnectionFactory connectionFactory,
        ISingleInstanceLock devToolsSingleInstanceLock,
        DiagnosticLogger? logger = null)
    {
        _options = options;
        _connectionFactory = connectionFactory;
        _devToolsSingleInstanceLock = devToolsSingleInstanceLock;
        _logger = logger;
        _slots = new();
        _processStartupSemaphore = new(1, 1);
    }

    // instance shortcut
    [MaybeNull]
    private static DiagnosticsConnectionManager _instance;
    /// <exception cref="InvalidOperationException"></exception>
    public static DiagnosticsConnectionManager Instance
    {
        get => _instance ?? throw new InvalidOperationException("DeveloperTools was not initialized");
        // Set-once: a second assignment throws even when it is the same value, and nothing clears
        // the field.
        set
        {
            if (_instance is not null)
                throw new InvalidOperationException("DeveloperTools was already set");
            _instance = value;
        }
    }

    /// <summary>
    /// Raised after a disconnected connection has been disposed and its slot removed, and only when
    /// Disconnected carried a non-null exception.
    /// </summary>
    public event EventHandler<Exception?>? DestructiveException;

    /// <summary>
    /// Cancelling every pending activation first lets activations holding a slot semaphore finish
    /// and release it, so the second loop can acquire each semaphore.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        // Cancel any pending operations first
        foreach (var slot in _slots.Values)
        {
            slot.PendingCancellation?.Cancel();
        }

        // Then dispose all connections
        foreach (var slot in _slots.Values)
        {
            // Waits without a token, so this blocks until any running activation on this slot
            // returns; the semaphore is disposed whether or not disposal succeeds.
            await slot.Semaphore.WaitAsync();
            try
            {
                var pair = Interlocked.Exchange(ref slot.CurrentPair, null);
                if (pair is not null)
                {
                    // Handlers are detached before disposing so events raised by disposal do not
                    // re-enter DisposeAndRemoveSlot.
                    pair.Connection.Disconnecting -= CurrentConnectionOnDisconnecting;
                    pair.Connection.Disconnected -= CurrentConnectionDisconnected;
                    await pair.Connection.DisposeAsync();
                }
            }
            finally
            {
                slot.Semaphore.Dispose();
            }
        }
    }

    public async Task ActivateAsync(
        DeveloperToolsProtocol protocol,
        DeveloperToolsRunner? runner,
        CancellationToken cancellationToken)
    {
        // Acquisition is non-blocking: a concurrent call for the same protocol returns at once
        // without waiting for, or seeing, the result of the running one.
        var slot = _slots.GetOrAdd(protocol, _ => new ConnectionSlot());

        if (!await slot.Semaphore.WaitAsync(0, cancellationToken))
        {
            _logger?.Info($"Another connection is already in process, ignoring new one.");
            return;
        }

        CancellationTokenSource? pendingCts = null;
        var success = false;
        try
        {
            // Cancel any pending operation
            slot.PendingCancellation?.Cancel();
            // Stored on the slot so DisposeAsync can cancel this activation from outside.
            pendingCts = slot.PendingCancellation = new CancellationTokenSource();

            // Either the caller's token or the slot's source stops every later step.
            using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(
                cancellationToken,
                pendingCts.Token);

            // Perform operation
            await EnsureConnectedAsync(slot, protocol, runner, linkedCts.Token);
            linkedCts.Token.ThrowIfCancellationRequested();
            // A null runner passes this check, so it still gets activation arguments sent, while a
            // NoOp runner or the in-process protocol does not.
            if (protocol is not InProcessDeveloperToolsProtocol && runner is not NoOpDeveloperToolsRunner)
                await EnsureActivatedAsync(slot, protocol, linkedCts.Token);
            linkedCts.Token.ThrowIfCancellationRequested();
            success = true;
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested || pendingCts?.IsCancellationRequested == true)
        {
            _logger?.Info($"Connection was cancelled");
        }
        catch (DiagnosticsActivationException)
        {
            pendingCts?.Cancel();
            throw;
        }
        catch (Exception e)
        {
            _logger?.Error(e, $"An exception occurred while connecting to the developer tools");
            pendingCts?.Cancel();
            throw new DiagnosticsActivationException("An exception occurred while connecting to the developer tools", e);
        }
        finally
        {
            // Any failure or cancellation drops the slot's connection so the next activation
            // starts fresh; CleanupConnection is not awaited, so disposal may still be running
            // when the semaphore is released.
            if (!success)
            {
                CleanupConnection(slot);
            }

            slot.Semaphore.Release();
        }
    }

    private async Task EnsureConnectedAsync(
        ConnectionSlot slot,
        DeveloperToolsProtocol protocol,
        DeveloperToolsRunner? runner,
        CancellationToken cancellationToken)
    {
        _logger?.Info($"Checking if devtools connection is already established");

        // Check if current connection is alive
        if (await CheckIfConnectionAlive(slot, cancellationToken))
        {
            _logger?.Info($"Connection is already established and alive");
            return;
        }

        // Clean up any dead connection
        CleanupConnection(slot);

        // Create new connection
        var newSessionId = global::CynoNor.Utilities.Uid.New();

        await StartDevToolsProcessIfNeededAsync(protocol, runner, newSessionId, cancellationToken);

        var newConnection = await EstablishProtocolConnectionAsync(protocol, newSessionId, cancellationToken);

        // Handlers are attached before the pair is published, so a disconnect right after
        // publishing is still observed.
        newConnection.Disconnecting += CurrentConnectionOnDisconnecting;
        newConnection.Disconnected += CurrentConnectionDisconnected;
        slot.CurrentPair = new ConnectionPair(
            Connection: newConnection,
            Protocol: protocol);
    }

    /// <summary>
    /// Runs after EnsureConnectedAsync whether the connection was reused or newly made, reading the
    /// pair it left on the slot; it returns silently when named-pipe messaging is unavailable.
    /// </summary>
    private async Task EnsureActivatedAsync(ConnectionSlot slot, DeveloperToolsProtocol protocol, CancellationToken cancellationToken)
    {
        // If we get here, we have new connection, so we need to send arguments to it (e.g. open window, navigate, etc.)
        if (!NamedPipeMessaging.IsAvailable)
            return;

        _logger?.Info($"Sending activation arguments to a connection");

        // Send pipe arguments with retry
        var success = await SendPipeArguments(
            _options.PipeName,
            ComputeArguments(protocol, slot.CurrentPair.Connection.SessionId),
            cancellationToken);

        cancellationToken.ThrowIfCancellationRequested();
        // False only after every retry has failed; blank arguments count as success.
        if (!success)
            throw new DevToolsUnreachableException();
    }

    /// <summary>
    /// Async void, so callers cannot await it; exceptions are caught and logged here because
    /// otherwise they would escape unobserved.
    /// </summary>
    private async void CleanupConnection(ConnectionSlot slot)
    {
        try
        {
            var oldConnection = Interlocked.Exchange(ref slot.CurrentPair, null)?.Connection;
            if (oldConnection != null)
            {
                oldConnection.Disconnecting -= CurrentConnectionOnDisconnecting;
                oldConnection.Disconnected -= CurrentConnectionDisconnected;
                await oldConnection.DisposeAsync();
            }
        }
        catch (Exception e)
        {
            _logger?.Error(e, $"Error disposing old connection");
        }
    }

    private async Task StartDevToolsProcessIfNeededAsync(
        DeveloperToolsProtocol protocol,
        DeveloperToolsRunner? runner,
        string sessionId,
        CancellationToken cancellationToken)
    {
        // A null or NoOp runner means no process is started, for any protocol.
        if (runner is null or NoOpDeveloperToolsRunner)
        {
            _logger?.Info($"No DevTools runner specified, assuming DevTools is already running.");
            return;
        }

        if (protocol is InProcessDeveloperToolsProtocol)
        {
            _logger?.Info($"InProcess protocol specified, no need to start DevTools process.");
            return;
        }

        await _processStartupSemaphore.WaitAsync(cancellationToken);
        try
        {
            _logger?.Info($"Checking if devtools instance is already running");

            // A held single-instance lock is taken as a running DevTools, and the runner is
            // skipped; a null lock means the runner always runs.
            var isAlreadyRunning = _devToolsSingleInstanceLock is { } lck && lck.PeekIsLocked();

            if (!isAlreadyRunning)
            {
                _logger?.Info($"Executing DevTools runner: {runner}");
                try
                {
                    await runner.RunAsync(ComputeArguments(protocol, sessionId), cancellationToken);
                }
                // For specific exceptions, rethrow with minimal modifications.
                catch (DevToolsNotFoundException)
                {
                    throw;
                }
                // Catch, log, and wrap other exceptions.
                catch (Exception e)
                {
                    _logger?.Error(e, $"Error executing DevTools runner");
                    throw new DevToolsNotFoundException(e);
                }
            }
            else
            {
                _logger?.Info($"Existing DevTools instance found");
            }
        }
        finally
        {
            _processStartupSemaphore.Release();
        }
    }

    private async Task<IDiagnosticsConnection> EstablishProtocolConnectionAsync(
        DeveloperToolsProtocol protocol,
        string sessionId,
        CancellationToken cancellationToken)
    {
        // Only HTTP gets a timeout and the token; the pipe and in-process factory calls are
        // synchronous and take no token.
        switch (protocol)
        {
            case HttpDeveloperToolsProtocol http:
                _logger?.Info($"Connecting to HTTP: {http.RemoteToolsUri}");
                // Example: with a ConnectionTimeOut of 5 s, polling start is cancelled after 5 s
                // even if the caller's token is still live, and ActivateAsync then wraps that
                // cancellation.
                using (var timeoutCts = new CancellationTokenSource(http.ConnectionTimeOut))
                using (var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutCts.Token))
                {
                    return await _connectionFactory.StartHttpPollingAsync(sessionId, http.RemoteToolsUri, linkedCts.Token);
                }

            case NamedPipeDeveloperToolsProtocol pipe:
                _logger?.Info($"Connecting to Pipe: {pipe.NamedPipe}");
                return _connectionFactory.StartNamedPipes(sessionId, pipe.NamedPipe);

            case InProcessDeveloperToolsProtocol:
                _logger?.Info($"Connecting to InProcess protocol");
                return _connectionFactory.StartInProcess(sessionId);

            default:
                throw new ArgumentOutOfRangeException(nameof(protocol));
        }
    }

    /// <summary>
    /// Compute command line arguments passed to the DevTools
    /// </summary>
    private string ComputeArguments(DeveloperToolsProtocol protocol, string sessionId)
    {
        // Each token is followed by one space, so the result ends in a space; for session "abc",
        // pipe "p" and no debugger it is "--connect --session-id abc --named-pipe p ".
        var sb = new StringBuilder();
        sb.Append("--connect");
        sb.Append(' ');
        sb.Append("--session-id");
        sb.Append(' ');
        sb.Append(sessionId);
        sb.Append(' ');

        if (_options.WaitForDebugger)
        {
            sb.Append("--wait-for-debugger");
            sb.Append(' ');
        }

        if (protocol is NamedPipeDeveloperToolsProtocol pipe)
        {
            sb.Append("--named-pipe");
            sb.Append(' ');
            sb.Append(pipe.NamedPipe);
            sb.Append(' ');
        }

        if (protocol is HttpDeveloperToolsProtocol http)
        {
            sb.Append("--http-port");
            sb.Append(' ');
            // Only the URI's port is passed; host and path are not.
            sb.Append(http.RemoteToolsUri.Port);
            sb.Append(' ');
        }

        return sb.ToString();
    }


    private async void CurrentConnectionOnDisconnecting(object? sender, EventArgs e)
    {
        _logger?.Info($"DevTools connection is disconnecting.");
        // Both this and the Disconnected handler run for the same connection; whichever clears the
        // slot first disposes it, and the other finds no match.
        await DisposeAndRemoveSlot((IDiagnosticsConnection)sender!);
    }

    private async void CurrentConnectionDisconnected(object? sender, Exception? e)
    {
        // Disposal and slot removal finish before subscribers are notified.
        await DisposeAndRemoveSlot((IDiagnosticsConnection)sender!);
        if (e is not null)
            DestructiveException?.Invoke(this, e);
    }

    /// <summary>
    /// Searches every slot for the one whose current pair holds this connection, then clears it
    /// with CompareExchange only if the pair is unchanged; if ActivateAsync or DisposeAsync already
    /// swapped it out, nothing is disposed here.
    /// </summary>
    private async Task DisposeAndRemoveSlot(IDiagnosticsConnection connection)
    {
        try
        {
            foreach (var slotPair in _slots)
            {
                var pair = slotPair.Value.CurrentPair;
                if (pair?.Connection == connection)
                {
                    // remove the connection from the current pair, so it is not used anymore
                    if (Interlocked.CompareExchange(ref slotPair.Value.CurrentPair, null, pair) != pair)
                        break;

                    connection.Disconnecting -= CurrentConnectionOnDisconnecting;
                    connection.Disconnected -= CurrentConnectionDisconnected;
                    await connection.DisposeAsync();
                    // Removing the slot means the next ActivateAsync for that protocol creates a
                    // fresh slot with its own semaphore.
                    _slots.TryRemove(slotPair.Key, out _);
                    break;
                }
            }
        }
        catch (Exception e)
        {
            _logger?.Error(e, $"Error disposing disconnected connection");
        }
    }

    private record ConnectionPair(IDiagnosticsConnection Connection, DeveloperToolsProtocol Protocol);

    private class ConnectionSlot
    {
        /// <summary>
        /// A field rather than a property so it can be passed by ref to Interlocked.Exchange and
        /// CompareExchange.
        /// </summary>
        public ConnectionPair? CurrentPair;
        public CancellationTokenSource? PendingCancellation;
        public readonly SemaphoreSlim Semaphore = new(1, 1);
    }

    /// <summary>
    /// Alive only if the ping returns the same tag within ConnectionAliveTimeout and the slot still
    /// holds the same pair afterwards; any exception, including the caller's cancellation, yields
    /// false, so EnsureConnectedAsync goes on to replace the connection.
    /// </summary>
    private async Task<bool> CheckIfConnectionAlive(ConnectionSlot slot, CancellationToken cancellationToken)
    {
        var pair = slot.CurrentPair;
        if (pair is null)
            return false;

        try
        {
            using var timeoutCts = new CancellationTokenSource(_options.ConnectionAliveTimeout);
            using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutCts.Token);

            // we use ping-pong no-op to check that target process is alive and responding.
            var pingMessage = new PingPongMessage(
                Tag: Guid.NewGuid().ToString(),
                Timestamp: DateTime.UtcNow);

            var pongMessage = await pair.Connection.PingServer(pingMessage, linkedCts.Token);
            if (pingMessage.Tag != pongMessage.Tag)
            {
                throw new InvalidOperationException($"Invalid ping-pong message was returned.");
            }

            // double-check if the connection is still the same after returning from pinging
            return pair == slot.CurrentPair;
        }
        catch (Exception e)
        {
            _logger?.Error(e, $"Existing connection failed to respond.");
            return false;
        }
    }

    private async Task<bool> SendPipeArguments(
        string pipeName,
        string args,
        CancellationToken cancellationToken,
        int maxRetries = 3)
    {
        // Blank arguments return true without touching the pipe.
        if (string.IsNullOrWhiteSpace(args))
            return true;

        var attempt = 0;
        while (attempt < maxRetries)
        {
            try
            {
                _logger?.Debug($"Sending arguments via NamedPipe (attempt {attempt + 1}/{maxRetries}).");

                using var timeoutCts = new CancellationTokenSource(_options.PipeArgumentsTimeout);
                using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutCts.Token);

                // A new messaging object per attempt; splitting on single spaces turns the
                // trailing space from ComputeArguments into an empty final element.
                var messaging = new NamedPipeMessaging(pipeName);
                var result = await messaging.SendArguments(args.Split(' '), linkedCts.Token);

                if (result) return true;

                _logger?.Debug($"Pipe connection failed on attempt {attempt + 1}/{maxRetries}.");
            }
            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
            {
                throw; // Let cancellation propagate normally
            }
            catch (Exception e)
            {
                _logger?.Error(e, $"Error on attempt {attempt + 1}/{maxRetries}.");
            }

            // Only delay if we're going to retry.
            if (attempt < maxRetries - 1)
                await Task.Delay(100, cancellationToken);

            attempt++;
        }

        _logger?.Error($"Failed to send pipe arguments after {maxRetries} attempts");
        return false;
    }
}
