/*
 * Exposes a MemoryStream to COM callers through the IStream interface, so native code such as an
 * image encoder can read and write managed memory. Each method forwards to the wrapped stream and
 * shares its single position, and reports success as 0. Revert, region locking, Stat and Clone are
 * not supported and return the not-implemented HRESULT.
 */
using System;
using System.IO;
using System.Runtime.InteropServices.Marshalling;

namespace CynoNor.DiagnosticsSupport.Platform;

/// <summary>
/// Managed wrapper for <see cref="MemoryStream"/> that also implements a COM wrapper (managed wrapper for a COM <see cref="System.Runtime.InteropServices.ComTypes.IStream"/>)
/// The opposite of this type is a <see cref="System.Runtime.InteropServices.Marshalling.ComInterfaceMarshaller{T}" />
/// </summary>
[GeneratedComClass]
internal unsafe partial class MemoryStreamIStream : IStream
{
    /// <summary>
    /// The only state; Read, Write, Seek, SetSize and CopyTo all act on this stream and its
    /// position.
    /// </summary>
    private MemoryStream _memoryStream;

    public MemoryStreamIStream(MemoryStream stream)
    {
        _memoryStream = stream;
    }

    unsafe int IStream.Read(byte[] pv, int cb, out int pcbRead)
    {
        // pcbRead can be less than cb near the end, and is 0 at the end while still returning
        // success, which is how a COM reader sees end of data.
        pcbRead = _memoryStream.Read(pv, 0, cb);
        return 0;
    }

    unsafe int IStream.Write(byte[] pv, int cb, out int pcbWritten)
    {
        _memoryStream.Write(pv, 0, cb);
        // The full count is reported because MemoryStream.Write either writes every byte or
        // throws.
        pcbWritten = cb;
        return 0;
    }

    unsafe int IStream.Seek(long dlibMove, int dwOrigin, out ulong plibNewPosition)
    {
        // The cast works because the COM seek origins 0, 1 and 2 line up with SeekOrigin.Begin,
        // Current and End.
        SeekOrigin origin = (SeekOrigin)dwOrigin;
        long pos = _memoryStream.Seek(dlibMove, origin);
        plibNewPosition = (ulong)pos;
        return 0;
    }

    int IStream.SetSize(ulong libNewSize)
    {
        _memoryStream.SetLength((long)libNewSize);
        return 0;
    }

    unsafe int IStream.CopyTo(IStream pstm, ulong cb, out ulong pcbRead, out ulong pcbWritten)
    {
        // Copies in chunks of at most 8192 bytes; for cb = 20000 the reads ask for 8192, 8192 and
        // 3616, and the loop stops early if a read returns 0.
        var buffer = new byte[8192];
        pcbRead = 0L;
        pcbWritten = 0L;

        while (pcbRead < cb)
        {
            var length = (int)Math.Min((ulong)buffer.Length, cb - pcbRead);
            int read = _memoryStream.Read(buffer, 0, length);
            if (read == 0)
                break;

            pcbRead += (nuint)read;

            pstm.Write(buffer, read, out var writtenInCall);
            pcbWritten += (nuint)writtenInCall;
        }

        return 0;
    }

    int IStream.Commit(int grfCommitFlags)
    {
        // The data already lives in the MemoryStream, so there is nothing buffered to push out.
        _memoryStream.Flush();
        return 0;
    }

    int IStream.Revert()
    {
        return unchecked((int)0x80004001); // E_NOTIMPL
    }

    int IStream.LockRegion(ulong libOffset, ulong cb, int dwLockType)
    {
        return unchecked((int)0x80004001); // Not supported
    }

    int IStream.UnlockRegion(ulong libOffset, ulong cb, int dwLockType)
    {
        return unchecked((int)0x80004001); // Not supported
    }

    int IStream.Stat(IntPtr pstatstg, int grfStatFlag)
    {
        return unchecked((int)0x80004001);
    }

    int IStream.Clone(out IStream ppstm)
    {
        ppstm = null;
        return unchecked((int)0x80004001); // Not supported
    }
}
