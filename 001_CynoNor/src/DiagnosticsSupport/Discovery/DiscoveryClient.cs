/*
 * Listens on a named pipe called "<prefix>_<process id>" and serves one client at a time with a
 * small byte protocol. A client sends the byte 1 and then a command byte. Command 0 gets a reply
 * of the byte 1, a 4-byte length and the serialized client info. Command 1 sends a 4-byte port,
 * gets the process id back, and notifies ConnectionRequested subscribers. Start launches the loop
 * once, and DisposeAsync cancels it and completes the observers.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using CynoNor.DiagnosticsProtocol;

namespace CynoNor.DiagnosticsSupport.Discovery;

internal sealed class DiscoveryClient : IAsyncDisposable
{
    private readonly Func<DiscoveryClientInfo> _infoResolve;
    private readonly CancellationTokenSource _cts;
    private readonly ObserversList<DiscoveryConnectionRequest> _connectionRequested;
    private readonly string _basePrefix;

    private Task? _listenTask;
    /// <summary>
    /// Zero means not yet resolved; CurrentProcessId fills it from the resolver on first read.
    /// </summary>
    private int _lazyProcessId;

    public DiscoveryClient(Func<DiscoveryClientInfo> infoResolve, string basePrefix = "avdt")
    {
        _infoResolve = infoResolve;
        _basePrefix = basePrefix;
        _cts = new CancellationTokenSource();
        _connectionRequested = new ObserversList<DiscoveryConnectionRequest>();
    }

    public IObservable<DiscoveryConnectionRequest> ConnectionRequested => _connectionRequested;

    public int CurrentProcessId
    {
        get
        {
            if (_lazyProcessId != 0)
                return _lazyProcessId;
            // A resolver that returns 0 is not cached, so it is called again on every read.
            return _lazyProcessId = _infoResolve().ProcessId;
        }
    }

    public static bool IsAvailable =>
        RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
        || RuntimeInformation.IsOSPlatform(OSPlatform.Linux)
        || RuntimeInformation.IsOSPlatform(OSPlatform.OSX);

    public void Start()
    {
        if (!IsAvailable)
            return;

        // A second Start throws, while Start on an unsupported platform returns before this check
        // and no loop runs.
        if (_listenTask != null)
            throw new InvalidOperationException("Discovery client is already started.");

        _listenTask = ListenLoopAsync(_cts.Token);
    }

    private async Task ListenLoopAsync(CancellationToken token)
    {
        var intBytes = new byte[4];
        var processId = CurrentProcessId;
        // With the default prefix and process 1234, the pipe is avdt_1234.
        var pipeName = $"{_basePrefix}_{processId}";

        while (!token.IsCancellationRequested)
        {
            try
            {
                // Only one instance is allowed, so each pass serves one client and disposing the
                // stream frees the name for the next pass.
                using var server = new System.IO.Pipes.NamedPipeServerStream(
                    pipeName,
                    System.IO.Pipes.PipeDirection.InOut,
                    maxNumberOfServerInstances: 1,
                    System.IO.Pipes.PipeTransmissionMode.Byte,
                    System.IO.Pipes.PipeOptions.Asynchronous);

                await server.WaitForConnectionAsync(token).ConfigureAwait(false);

                await server.ReadExactlyAsync(intBytes, 0, 1, token).ConfigureAwait(false);
                // If the first byte is anything other than 1, the connection is closed without a
                // reply.
                if (intBytes[0] != 1)
                    continue;

                await server.ReadExactlyAsync(intBytes, 0, 1, token).ConfigureAwait(false);

                if (intBytes[0] == 0)
                {
                    var info = _infoResolve();
                    using var ms = new System.IO.MemoryStream();

                    info.WriteTo(new System.IO.BinaryWriter(ms));
                    ms.Seek(0, System.IO.SeekOrigin.Begin);

                    await server.WriteAsync([1], 0, 1, token);
                    // The length prefix, the port and the returned process id all go through
                    // BitConverter, so they use the host's byte order.
                    await server.WriteAsync(BitConverter.GetBytes((int)ms.Length), 0, 4, token).ConfigureAwait(false);
                    await ms.CopyToAsync(server, 4096, token).ConfigureAwait(false);
                    await server.FlushAsync(token).ConfigureAwait(false);
                }
                else if (intBytes[0] == 1)
                {
                    await server.ReadExactlyAsync(intBytes, 0, 4, token).ConfigureAwait(false);
                    var rawPort = BitConverter.ToInt32(intBytes, 0);

                    await server.WriteAsync(BitConverter.GetBytes(processId), 0, 4, token).ConfigureAwait(false);
                    await server.FlushAsync(token).ConfigureAwait(false);

                    // A negative port is reported as null, and observers run on this loop before
                    // the next client is accepted.
                    _connectionRequested.OnNext(new DiscoveryConnectionRequest(processId, rawPort < 0 ? null : rawPort));
                }
            }
            catch (OperationCanceledException)
            {
                break;
            }
            catch
            {
                // Any other failure drops the client, and the loop builds a new pipe unless
                // cancellation has begun.
                if (token.IsCancellationRequested)
                    break;
            }
        }
    }

    public ValueTask DisposeAsync()
    {
        // Cancelling ends the loop at its next await, and the listen task is not awaited here.
        _cts.Cancel();
        _connectionRequested.OnCompleted();
        _cts.Dispose();

        return ValueTask.CompletedTask;
    }
}
