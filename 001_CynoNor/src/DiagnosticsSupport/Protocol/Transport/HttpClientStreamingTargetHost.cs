/*
 * Receives diagnostic requests from a host over one long-lived HTTP GET response and sends replies
 * back as separate POST requests. StartListeningAsync opens /streaming and starts a background
 * loop that parses frames, each beginning with a 4-byte type. An id frame sets the message id for
 * the next frame, and a data frame carries a length-prefixed payload that is handed to the request
 * engine. Replies go through Request.RespondAsync to /response, with the id in a Message-Id
 * header. Dispose stops the loop and disposes the HttpClient, and Disconnected is raised once when
 * the loop ends.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;
using CynoNor.DiagnosticsProtocol;
using CoreRPC;
using CoreRPC.Transport;
using CoreRPC.Transport.Http;

namespace CynoNor.DiagnosticsSupport.Protocol.Transport;

internal class HttpClientStreamingTargetHost : IDisposable
{
    private Uri _host;
    private Version _version;
    private DiagnosticLogger? _logger;
    private bool _isDisposed;
    /// <summary>
    /// Frame type codes, read with BitConverter and so in the machine's native byte order.
    /// </summary>
    private const uint HelloHeader = 0;
    private const uint IdHeader = 1;
    private const uint DataHeader = 2;
    private readonly HttpClient _httpClient;
    /// <summary>
    /// Cancelled by Dispose; its token alone governs the listening loop, while the caller's token
    /// only bounds the connect step.
    /// </summary>
    private readonly CancellationTokenSource _cancellationTokenSource;

    public HttpClientStreamingTargetHost(Uri host, Uri origin, string sessionId, Version protocolVersion, DiagnosticLogger? logger)
    {
        _host = host;
        _version = protocolVersion;
        _logger = logger;
        _httpClient = new HttpClient { BaseAddress = _host };
        _cancellationTokenSource = new CancellationTokenSource();
        SessionId = sessionId;
        Origin = origin;
    }

    public string SessionId { get; }
    
    public Uri Origin { get; }
    
    public event EventHandler<Exception?>? Disconnected;

    public async Task StartListeningAsync(IRequestHandler engine, CancellationToken cancellationToken)
    {
        using var request = new HttpRequestMessage(HttpMethod.Get, "/streaming");
        
        SetDefaultParameters(request);
        request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/octet-stream"));
        request.Headers.CacheControl = CacheControlHeaderValue.Parse("no-cache");
        // Lets the WebAssembly HTTP handler stream the response body instead of buffering all of
        // it.
        request.Options.Set(s_enableStreamingResponse, true);

        var loopCancellation = _cancellationTokenSource.Token;
        using CancellationTokenSource connectCancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, loopCancellation);
        _logger?.Info($"Starting streaming connection with Host: {_host}");

        // ResponseHeadersRead returns as soon as the headers arrive, so the open-ended body can be
        // read incrementally.
        var streamingResponse = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, connectCancellation.Token);
        streamingResponse.EnsureSuccessStatusCode();
        if (streamingResponse.Content.Headers.ContentType!.MediaType != "application/octet-stream")
        {
            throw new InvalidOperationException("Unsupported content type");
        }

        // Not awaited: StartListeningAsync completes once the connection is confirmed, and later
        // failures surface only through logging and Disconnected.
        _ = ListenAsync();

        async Task ListenAsync()
        {
            _logger?.Info($"Listening streaming messages from Host: {_host}");
            try
            {
                if (streamingResponse is null)
                {
                    throw new InvalidOperationException("Streaming response is null. Make sure ConnectAsync() was executed first.");
                }

                await using var stream = await streamingResponse.Content.ReadAsStreamAsync(loopCancellation);
                // Carries an id from an 'id' frame into the next iteration, so that the following
                // 'data' frame is tagged with it.
                int? lastMessageId = null;
                var intBuffer = new byte[4];
                // Dispose both sets _isDisposed and cancels the token, so the loop ends at the
                // latest before the next frame.
                while (!loopCancellation.IsCancellationRequested && !_isDisposed)
                {
                    lastMessageId = await ReadMessage(engine, lastMessageId, stream, intBuffer, loopCancellation);
                }
            }
            catch (OperationCanceledException)
            {
                // This is fine
            }
            catch when (_isDisposed)
            {
                // This is fine
            }
            catch (Exception ex) when (IsConnectionOrSocketClosedBecauseOfShutdownOrNetwork(ex))
            {
                // Almost fine. Just no connection to such server anymore
                _logger?.Info($"Streaming connection closed by Host: {_host}");
                // The host closing the connection is not treated as an error, so execution falls
                // through to raise Disconnected with null.
                Dispose();
            }
            catch (Exception ex)
            {
                _logger?.Error(ex, $"Unhandled exception during streaming response from Host: {_host}");
                Disconnected?.Invoke(this, ex);
                Dispose();
                return; // To not call Disconnected twice
            }

            // Reached after cancellation, disposal, a closed connection or a normal loop exit,
            // each reported without an exception.
            Disconnected?.Invoke(this, null);
        }
    }

    private async Task<int?> ReadMessage(IRequestHandler engine, int? lastMessageId, Stream stream, byte[] intBuffer, CancellationToken cancellationToken)
    {
        // ReadExactlyAsync throws EndOfStreamException if the stream ends partway through a
        // header, which the listener treats as a closed connection.
        await stream.ReadExactlyAsync(intBuffer, 0, sizeof(int), cancellationToken);
        var messageType = BitConverter.ToUInt32(intBuffer, 0);
        // Message: Hello
        if (messageType == HelloHeader) // 'hello' message
        {
            _logger?.Verbose($"Received 'hello' streaming message.");
            // Returning null clears any pending id.
            return null;
        }

        // Message: Start of Chunk
        if (messageType == IdHeader) // 'id' message
        {
            await stream.ReadExactlyAsync(intBuffer, 0, sizeof(int), cancellationToken);
            var messageId = BitConverter.ToUInt32(intBuffer, 0);
            _logger?.Verbose($"Received 'id' streaming message with {messageId}.");
            // Example: frames id 7 and then data give the payload id 7, and a second data frame
            // with no new id gets null.
            return (int)messageId;
        }

        // Message: Chunk
        if (messageType == DataHeader) // 'data' message
        {
            await stream.ReadExactlyAsync(intBuffer, 0, sizeof(int), cancellationToken);
            var dataLength = BitConverter.ToUInt32(intBuffer, 0);
            // The payload is not read here; LimitedStreamContent pulls it from the shared
            // connection stream when the engine serializes the content.
            var messageContent = new LimitedStreamContent(stream, dataLength);
            _ = HandleRequest(engine, lastMessageId, messageContent, cancellationToken).ConfigureAwait(false);
            // The loop and the handler read the same stream, so the next header is read only after
            // the payload has been consumed; the handler keeps running concurrently.
            await messageContent.Task.WaitAsync(cancellationToken);
            return null;
        }
        _logger?.Warning($"Received unknown message type: {messageType}");
        return null;
    }

    private async Task HandleRequest(IRequestHandler engine, int? lastMessageId, LimitedStreamContent content, CancellationToken cancellationToken)
    {
        _logger?.Verbose($"Received streaming message with Id: {lastMessageId} from Host: {_host}");
        try
        {
            // WaitAsync lets cancellation end this wait even if the engine's task is still
            // running.
            await engine.HandleRequest(new Request(this, lastMessageId, content)).WaitAsync(cancellationToken);
            _logger?.Verbose($"Completed handling message with Id: {lastMessageId} from Host: {_host}");
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            // Other failures are logged and swallowed; the reading loop never awaits this task.
            _logger?.Error(ex, $"Streaming message with Id: {lastMessageId} handling failed.");
        }
    }
    
    private async Task<Stream> SendMessageAsync(string endpoint, int? messageId, HttpContent content, CancellationToken cancellationToken)
    {
        _logger?.Verbose($"Sending response to message with Id: {messageId}"); 
        if (_isDisposed)
        {
            throw new ObjectDisposedException(nameof(HttpClientStreamingTargetHost));
        }

        using var request = new HttpRequestMessage(HttpMethod.Post, endpoint);
        SetDefaultParameters(request);
        // Only requests that followed an 'id' frame carry the header.
        if (messageId is not null)
        {
            request.Headers.Add("Message-Id", messageId.ToString());
        }

        request.Content = content;
        // A non-success status throws to the responder; on success the response body is returned
        // as a stream.
        var response = (await _httpClient.SendAsync(request, cancellationToken)).EnsureSuccessStatusCode();
        return await response.Content.ReadAsStreamAsync();
    }

    private void SetDefaultParameters(HttpRequestMessage request)
    {
        request.Headers.Add("Origin", Origin.ToString());
        request.Headers.Add("Session-Id", SessionId);
        request.Headers.Add("Protocol-Version", _version.ToString(3));
        request.Version = System.Net.HttpVersion.Version20;
        // In the browser HTTP/2 is demanded exactly; elsewhere the request may fall back to a
        // lower version.
        request.VersionPolicy = OperatingSystem.IsBrowser() ? HttpVersionPolicy.RequestVersionExact : HttpVersionPolicy.RequestVersionOrLower;
    }

    public void Dispose()
    {
        // The guard makes repeated calls harmless, such as one from the listener's catch block
        // followed by one from the owner.
        if (!_isDisposed)
        {
            _isDisposed = true;
            _cancellationTokenSource.Cancel();
            _httpClient.Dispose();
        }
    }

    /// <summary>
    /// Payload of one data frame, and also the completion source the reading loop waits on before
    /// it reads the next header.
    /// </summary>
    private class LimitedStreamContent : TaskCompletionSource<bool>, IContent
    {
        private readonly Stream _connectionStream;
        private readonly uint _sourceLength;

        public LimitedStreamContent(Stream connectionStream, uint sourceLength)
        {
            _connectionStream = connectionStream;
            _sourceLength = sourceLength;
        }

        public async Task SerializeToStreamAsync(Stream stream)
        {
            try
            {
                await _connectionStream.ReadExactlyAsync(stream, (int)_sourceLength);
                TrySetResult(true);
            }
            catch (Exception ex)
            {
                // Faulting the source makes the loop's WaitAsync throw, which ends listening
                // through its catch blocks.
                TrySetException(ex);
            }
        }

        public bool TryComputeLength(out long length)
        {
            // The length is known upfront from the frame header.
            length = _sourceLength;
            return true;
        }
    }

    private class Request : IRequest
    {
        private readonly HttpClientStreamingTargetHost _host;
        private readonly int? _messageId;
        private readonly IContent _requestData;

        public Request(HttpClientStreamingTargetHost host, int? messageId, IContent requestData)
        {
            _host = host;
            _messageId = messageId;
            _requestData = requestData;
        }

        public IContent Data => _requestData;
        
        public object? Context { get; }

        public Task RespondAsync(IContent content, CancellationToken cancellationToken)
        {
            // After disposal, replies are dropped without error instead of being sent.
            if (_host._isDisposed)
            {
                return Task.CompletedTask;
            }

            return _host.SendMessageAsync("/response", _messageId, new RpcHttpContent(content), cancellationToken);
        }
    }

    private static readonly HttpRequestOptionsKey<bool> s_enableStreamingResponse = new HttpRequestOptionsKey<bool>("WebAssemblyEnableStreamingResponse");

    internal static bool IsConnectionOrSocketClosedBecauseOfShutdownOrNetwork(Exception ex)
    {
        // Only the exception and its direct inner exception are checked, for end of stream or a
        // reset or aborted socket.
        return ex is EndOfStreamException or SocketException { SocketErrorCode: SocketError.ConnectionReset } or SocketException { SocketErrorCode: SocketError.ConnectionAborted } ||
            ex?.InnerException is EndOfStreamException or SocketException { SocketErrorCode: SocketError.ConnectionReset } or SocketException { SocketErrorCode: SocketError.ConnectionAborted };
    }
}
