/*
 * Requests an asset by URI, with optional image options and a MaxSize that defaults to 100 × 1024
 * × 1024 = 104,857,600.
 */
using CynoNor.DiagnosticsProtocol.Runtime;

namespace CynoNor.DiagnosticsProtocol.Application
{
    internal record OpenAssetRequest(string AssetUri, long MaxSize = 100 * 1024 * 1024)
    {
        public ImageOptions? ImageOptions { get; init; }
    }
}
