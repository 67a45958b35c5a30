namespace CoreRPC;

internal static class Extensions
{
    /// <summary>
    /// Copies exactly size bytes from src to target; throws EndOfStreamException when src ends first.
    /// </summary>
    public static async Task ReadExactlyAsync(this Stream src, Stream target, int size)
    {
        var buffer = new byte[Math.Min(size, 81920)];
        while (size > 0)
        {
            var read = await src.ReadAsync(buffer.AsMemory(0, Math.Min(size, buffer.Length))).ConfigureAwait(false);
            if (read == 0)
                throw new EndOfStreamException();
            await target.WriteAsync(buffer.AsMemory(0, read)).ConfigureAwait(false);
            size -= read;
        }
    }
}
