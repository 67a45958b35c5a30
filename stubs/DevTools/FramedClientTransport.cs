// STAND-IN code: the client side of the transports of the external developer-tools program (the
// diagnostics library, 001, holds only the app side). Requests go out with an id; each answer
// carrying that id goes to the request's handler, which keeps it while it wants more (streams).
using System.Collections.Concurrent;
using System.IO.Pipes;
using CoreRPC.Transport;

namespace DevTools;

internal abstract class FramedClientTransport : IClientTransport, IDisposable
{
    private readonly ConcurrentDictionary<int, IResponseHandler> _pending = new();
    private int _lastId;

    public bool IsLocalNetwork => true;
    public bool IsClosed { get; private set; }

    public event EventHandler<ClientExceptionArgs>? ClientException;

    /// <summary>
    /// Raised once when the app's side is gone, with what ended it.
    /// </summary>
    public event Action<Exception>? Closed;

    public void SendMessage(IContent message, IResponseHandler handler, CancellationToken cancellationToken)
    {
        var id = Interlocked.Increment(ref _lastId);
        _pending[id] = handler;
        _ = Send();

        async Task Send()
        {
            try
            {
                using var buffer = new MemoryStream();
                await message.SerializeToStreamAsync(buffer);
                await WriteRequestAsync(id, buffer.ToArray(), cancellationToken);
            }
            catch (Exception e)
            {
                _pending.TryRemove(id, out _);
                handler.OnException(e);
            }
        }
    }

    protected abstract Task WriteRequestAsync(int requestId, byte[] payload, CancellationToken cancellationToken);

    public abstract void Dispose();

    /// <summary>
    /// Hands an answer to its request's handler; a handler done with its request is dropped.
    /// </summary>
    protected internal async Task DispatchAsync(int requestId, byte[] answer)
    {
        if (_pending.TryGetValue(requestId, out var handler) && !await handler.OnResponse(new MemoryStream(answer)))
            _pending.TryRemove(requestId, out _);
    }

    /// <summary>
    /// Fails every request still waiting.
    /// </summary>
    protected void Close(Exception reason)
    {
        if (IsClosed)
            return;
        IsClosed = true;
        foreach (var id in _pending.Keys)
            if (_pending.TryRemove(id, out var handler))
                handler.OnException(reason);
        ClientException?.Invoke(this, new ClientExceptionArgs(reason));
        Closed?.Invoke(reason);
    }
}

/// <summary>
/// The client end of the app's NamedPipeHost: handshake, then frames of request id, length, message.
/// </summary>
internal sealed class NamedPipeClientTransport : FramedClientTransport
{
    private readonly NamedPipeClientStream _pipe;
    private readonly SemaphoreSlim _writeLock = new(1, 1);

    private NamedPipeClientTransport(NamedPipeClientStream pipe) => _pipe = pipe;

    /// <summary>
    /// Connects, waiting for the app to listen; throws when the app refuses the handshake.
    /// </summary>
    public static async Task<NamedPipeClientTransport> ConnectAsync(string pipeName, byte[] handshake,
        int maxReceivedMessageSize, CancellationToken cancellationToken)
    {
        var pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
        try
        {
            await pipe.ConnectAsync(cancellationToken);
            await pipe.WriteAsync(BitConverter.GetBytes(handshake.Length), cancellationToken);
            await pipe.WriteAsync(handshake, cancellationToken);
            await pipe.WriteAsync(BitConverter.GetBytes(maxReceivedMessageSize), cancellationToken);
            await pipe.FlushAsync(cancellationToken);
            var reply = new byte[1];
            if (await pipe.ReadAtLeastAsync(reply, 1, false, cancellationToken) == 0 || reply[0] != 1)
                throw new InvalidDataException("The app refused the handshake.");
        }
        catch
        {
            await pipe.DisposeAsync();
            throw;
        }
        var transport = new NamedPipeClientTransport(pipe);
        _ = transport.ReadLoop();
        return transport;
    }

    private async Task ReadLoop()
    {
        Exception reason = new EndOfStreamException("The app closed the pipe.");
        try
        {
            var header = new byte[8];
            while (await _pipe.ReadAtLeastAsync(header, 8, false) == 8)
            {
                var answer = new byte[BitConverter.ToInt32(header, 4)];
                await _pipe.ReadExactlyAsync(answer);
                await DispatchAsync(BitConverter.ToInt32(header, 0), answer);
            }
        }
        catch (Exception e)
        {
            reason = e;
        }
        Close(reason);
    }

    protected override async Task WriteRequestAsync(int requestId, byte[] payload, CancellationToken cancellationToken)
    {
        var frame = new byte[8 + payload.Length];
        BitConverter.GetBytes(requestId).CopyTo(frame, 0);
        BitConverter.GetBytes(payload.Length).CopyTo(frame, 4);
        payload.CopyTo(frame, 8);
        await _writeLock.WaitAsync(cancellationToken);
        try
        {
            await _pipe.WriteAsync(frame, cancellationToken);
            await _pipe.FlushAsync(cancellationToken);
        }
        finally
        {
            _writeLock.Release();
        }
    }

    public override void Dispose()
    {
        Close(new IOException("The tools closed the pipe."));
        _pipe.Dispose();
    }
}
