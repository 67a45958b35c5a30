/*
 * Interfaces for moving raw bytes between client and server: a client sends IContent and gets the
 * reply through an IResponseHandler, while a server-side handler receives IRequest objects and
 * answers with RespondAsync.
 */
namespace CoreRPC.Transport;

/// <summary>
/// Responsible just for transferring bytes between a client and a server.
/// </summary>
internal interface IClientTransport
{
    bool IsLocalNetwork { get; }
    event EventHandler<ClientExceptionArgs> ClientException;
    /// <summary>
    /// Returns void, so the reply or any failure arrives through the handler rather than from this
    /// call.
    /// </summary>
    void SendMessage(IContent message, IResponseHandler handler, CancellationToken cancellationToken);
}

internal interface IContent
{
    Task SerializeToStreamAsync(Stream stream);
    bool TryComputeLength(out long length);
}

internal interface IRequestHandler : IAsyncDisposable
{
    Task HandleRequest(IRequest req);
}

internal interface IRequest
{
    IContent Data { get; }
    object? Context { get; }
    Task RespondAsync(IContent content, CancellationToken cancellationToken);
}

internal interface IResponseHandler
{
    Task<bool> OnResponse(Stream stream);
    void OnException(Exception exception);
}
