// STAND-IN code: the HTTP endpoints of the external developer-tools program that the app's
// HttpClientStreamingTargetHost (001) calls. GET /streaming is held open and carries the tools'
// requests to the app as frames (4-byte type: 0 hello, 1 id + 4-byte request id, 2 data + 4-byte
// length + message); the app posts each answer to /response with the request id in Message-Id.
using System.Collections.Concurrent;
using System.Net;
using CynoNor.DiagnosticsProtocol.Protocol;

namespace DevTools;

internal sealed class HttpStreamingServer : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly ConcurrentDictionary<string, HttpSessionTransport> _sessions = new();

    public HttpStreamingServer(int port)
    {
        _listener.Prefixes.Add($"http://localhost:{port}/");
        _listener.Start();
        _ = AcceptLoop();
    }

    /// <summary>
    /// An app opened its stream: the session id it sent and the transport to call it through.
    /// </summary>
    public event Action<string, HttpSessionTransport>? SessionStarted;

    private async Task AcceptLoop()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception) when (!_listener.IsListening)
            {
                return;
            }
            _ = Serve(context);
        }
    }

    private async Task Serve(HttpListenerContext context)
    {
        var request = context.Request;
        var response = context.Response;
        var sessionId = request.Headers["Session-Id"] ?? "";
        try
        {
            if (request.Headers["Protocol-Version"] != DiagnosticsConsts.ProtocolVersion.ToString(3))
            {
                response.StatusCode = 400;
            }
            else if (request.HttpMethod == "GET" && request.Url?.AbsolutePath == "/streaming")
            {
                response.ContentType = "application/octet-stream";
                response.SendChunked = true;
                var session = new HttpSessionTransport(response);
                _sessions[sessionId] = session;
                session.Closed += _ => _sessions.TryRemove(new(sessionId, session));
                SessionStarted?.Invoke(sessionId, session);
                await session.WriteFrameAsync(BitConverter.GetBytes(0), CancellationToken.None);
                return;
            }
            else if (request.HttpMethod == "POST" && request.Url?.AbsolutePath == "/response"
                     && _sessions.TryGetValue(sessionId, out var session)
                     && int.TryParse(request.Headers["Message-Id"], out var requestId))
            {
                using var body = new MemoryStream();
                await request.InputStream.CopyToAsync(body);
                await session.DispatchAsync(requestId, body.ToArray());
            }
            else
            {
                response.StatusCode = 404;
            }
            response.Close();
        }
        catch (Exception)
        {
            response.Abort();
        }
    }

    public void Dispose()
    {
        foreach (var session in _sessions.Values)
            session.Dispose();
        _listener.Close();
    }
}

/// <summary>
/// Calls into one app over its held-open /streaming response.
/// </summary>
internal sealed class HttpSessionTransport(HttpListenerResponse response) : FramedClientTransport
{
    private readonly SemaphoreSlim _writeLock = new(1, 1);

    protected override Task WriteRequestAsync(int requestId, byte[] payload, CancellationToken cancellationToken)
    {
        var frame = new byte[16 + payload.Length];
        BitConverter.GetBytes(1).CopyTo(frame, 0);
        BitConverter.GetBytes(requestId).CopyTo(frame, 4);
        BitConverter.GetBytes(2).CopyTo(frame, 8);
        BitConverter.GetBytes(payload.Length).CopyTo(frame, 12);
        payload.CopyTo(frame, 16);
        return WriteFrameAsync(frame, cancellationToken);
    }

    internal async Task WriteFrameAsync(byte[] frame, CancellationToken cancellationToken)
    {
        await _writeLock.WaitAsync(cancellationToken);
        try
        {
            await response.OutputStream.WriteAsync(frame, cancellationToken);
            await response.OutputStream.FlushAsync(cancellationToken);
        }
        catch (Exception e)
        {
            Close(new IOException("The app's stream is gone.", e));
            throw;
        }
        finally
        {
            _writeLock.Release();
        }
    }

    public override void Dispose()
    {
        Close(new ObjectDisposedException(nameof(HttpSessionTransport)));
        try
        {
            response.Close();
        }
        catch (Exception)
        {
            response.Abort();
        }
    }
}
