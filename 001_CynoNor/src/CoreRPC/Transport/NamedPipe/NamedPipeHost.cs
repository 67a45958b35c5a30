using System.IO.Pipes;
using CoreRPC.Utility;
using Microsoft.IO;

namespace CoreRPC.Transport.NamedPipe;

/// <summary>
/// Serves one client on a named pipe. The client opens with a handshake: a 4-byte length, that
/// many payload bytes, which must equal this host's payload, and a 4-byte size, the largest answer
/// it takes; the host replies one byte, 1 to accept, 0 to refuse. Then both sides send frames: a
/// 4-byte request id, a 4-byte length and the message. Answers carry the id of their request, so
/// calls and streams (one answer per value) share the pipe. Integers are in BitConverter's order.
/// </summary>
internal sealed class NamedPipeHost
{
    private readonly IRequestHandler _handler;
    private readonly bool _preserveClientMaxReceivedMessageSize;
    private readonly byte[] _handshakePayload;
    private readonly SemaphoreSlim _writeLock = new(1, 1);
    private Stream? _pipe;
    private int _clientMaxReceivedMessageSize = int.MaxValue;

    /// <param name="preserveClientMaxReceivedMessageSize">When set, an answer larger than the client
    /// takes is not sent; its request is answered with that error instead.</param>
    public NamedPipeHost(IRequestHandler handler, bool preserveClientMaxReceivedMessageSize = false, byte[]? handshakePayload = null)
    {
        _handler = handler;
        _preserveClientMaxReceivedMessageSize = preserveClientMaxReceivedMessageSize;
        _handshakePayload = handshakePayload ?? [];
    }

    /// <summary>
    /// Raised once, when the client's connection ends: with null when it closed the pipe, however
    /// abruptly, else with what broke it (a refused handshake among them). Not raised when listening
    /// is cancelled.
    /// </summary>
    public event EventHandler<Exception?>? Disconnected;

    /// <summary>
    /// Starts waiting for the client in the background; cancelling stops waiting or closes the pipe.
    /// </summary>
    public void StartListening(string pipeName, CancellationToken cancellationToken) =>
        _ = ListenAsync(pipeName, cancellationToken);

    private async Task ListenAsync(string pipeName, CancellationToken cancellationToken)
    {
        Exception? error = null;
        try
        {
            // A host that replaces one still closing takes the same name, so instances are not capped.
            await using var pipe = new NamedPipeServerStream(pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
                PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            await pipe.WaitForConnectionAsync(cancellationToken).ConfigureAwait(false);
            await HandshakeAsync(pipe, cancellationToken).ConfigureAwait(false);
            _pipe = pipe;
            var header = new byte[8];
            // The client closing the pipe ends the loop.
            while (await pipe.ReadAtLeastAsync(header, header.Length, throwOnEndOfStream: false, cancellationToken).ConfigureAwait(false) == header.Length)
            {
                var length = BitConverter.ToInt32(header, 4);
                if (length < 0)
                    throw new InvalidDataException($"Frame length {length} is negative.");
                var data = new byte[length];
                await pipe.ReadExactlyAsync(data, cancellationToken).ConfigureAwait(false);
                _ = Serve(new Request(this, BitConverter.ToInt32(header, 0), data));
            }
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
            return;
        }
        catch (IOException) when (_pipe != null)
        {
            // The client left mid-frame, or with answers unread (the pipe reports a reset): it closed.
        }
        catch (Exception e)
        {
            error = e;
        }
        finally
        {
            _pipe = null;
        }
        Disconnected?.Invoke(this, error);
    }

    private async Task HandshakeAsync(Stream pipe, CancellationToken cancellationToken)
    {
        var size = new byte[4];
        await pipe.ReadExactlyAsync(size, cancellationToken).ConfigureAwait(false);
        var length = BitConverter.ToInt32(size, 0);
        var payload = new byte[length == _handshakePayload.Length ? length : 0];
        await pipe.ReadExactlyAsync(payload, cancellationToken).ConfigureAwait(false);
        var accepted = length == _handshakePayload.Length && payload.AsSpan().SequenceEqual(_handshakePayload);
        if (accepted)
        {
            await pipe.ReadExactlyAsync(size, cancellationToken).ConfigureAwait(false);
            _clientMaxReceivedMessageSize = BitConverter.ToInt32(size, 0);
        }
        await pipe.WriteAsync(new[] { (byte)(accepted ? 1 : 0) }, cancellationToken).ConfigureAwait(false);
        await pipe.FlushAsync(cancellationToken).ConfigureAwait(false);
        if (!accepted)
            throw new InvalidDataException(
                $"Handshake refused: the client sent {length} payload bytes{(payload.Length > 0 ? " " + Convert.ToHexString(payload) : "")}, this host expects {Convert.ToHexString(_handshakePayload)}.");
    }

    /// <summary>
    /// Runs a request beside the read loop; an answer that can no longer be sent is dropped.
    /// </summary>
    private async Task Serve(Request request)
    {
        try
        {
            await _handler.HandleRequest(request).ConfigureAwait(false);
        }
        catch (Exception) when (_pipe == null)
        {
        }
    }

    private async Task SendAsync(int requestId, IContent content, CancellationToken cancellationToken)
    {
        using var frame = new RecyclableMemoryStream(StreamPool.Shared);
        frame.Write(new byte[8]);
        await content.SerializeToStreamAsync(frame).ConfigureAwait(false);
        var length = frame.Length - 8;
        if (_preserveClientMaxReceivedMessageSize && length > _clientMaxReceivedMessageSize)
            throw new InvalidDataException($"The answer ({length} bytes) is larger than the client takes ({_clientMaxReceivedMessageSize} bytes).");
        frame.Position = 0;
        frame.Write(BitConverter.GetBytes(requestId));
        frame.Write(BitConverter.GetBytes((int)length));
        frame.Position = 0;

        var pipe = _pipe ?? throw new IOException("The client is not connected.");
        await _writeLock.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            await frame.CopyToAsync(pipe, cancellationToken).ConfigureAwait(false);
            await pipe.FlushAsync(cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            _writeLock.Release();
        }
    }

    private sealed class Request(NamedPipeHost host, int requestId, byte[] data) : IRequest, IContent
    {
        public IContent Data => this;

        public object? Context => null;

        public Task RespondAsync(IContent content, CancellationToken cancellationToken) =>
            host.SendAsync(requestId, content, cancellationToken);

        public Task SerializeToStreamAsync(Stream stream) => stream.WriteAsync(data).AsTask();

        public bool TryComputeLength(out long length)
        {
            length = data.Length;
            return true;
        }
    }
}
