using System.Net;

namespace CoreRPC.Transport.Http;

/// <summary>
/// An HTTP body written by a CoreRPC content.
/// </summary>
internal sealed class RpcHttpContent(IContent content) : HttpContent
{
    protected override Task SerializeToStreamAsync(Stream stream, TransportContext? context) =>
        content.SerializeToStreamAsync(stream);

    protected override bool TryComputeLength(out long length) => content.TryComputeLength(out length);
}
