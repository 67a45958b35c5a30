/*
 * One process-wide RecyclableMemoryStreamManager; request buffers and pipe frames rent their
 * streams here.
 */
using Microsoft.IO;

namespace CoreRPC.Utility;

internal static class StreamPool
{
    public static RecyclableMemoryStreamManager Shared { get; } = new();
}
