/*
 * Declares the COM IStream contract for source-generated interop, letting managed code drive a
 * native byte stream such as the one an encoder is initialized with.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

[GeneratedComInterface]
[Guid("0000000c-0000-0000-C000-000000000046")]
internal partial interface IStream
{
    /// <summary>
    /// PreserveSig returns each HRESULT as the int instead of throwing; [Out] copies up to cb bytes
    /// back into pv, with pcbRead giving the filled count.
    /// </summary>
    [PreserveSig]
    int Read([Out, MarshalUsing(CountElementName = nameof(cb))] byte[] pv, int cb, out int pcbRead);

    [PreserveSig]
    int Write([MarshalUsing(CountElementName = nameof(cb))] byte[] pv, int cb, out int pcbWritten);

    [PreserveSig]
    int Seek(long dlibMove, int dwOrigin, out ulong plibNewPosition);

    [PreserveSig]
    int SetSize(ulong libNewSize);

    [PreserveSig]
    int CopyTo(IStream pstm, ulong cb, out ulong pcbRead, out ulong pcbWritten);

    [PreserveSig]
    int Commit(int grfCommitFlags);

    [PreserveSig]
    int Revert();

    [PreserveSig]
    int LockRegion(ulong libOffset, ulong cb, int dwLockType);

    [PreserveSig]
    int UnlockRegion(ulong libOffset, ulong cb, int dwLockType);

    [PreserveSig]
    int Stat(nint pstatstg, int grfStatFlag);

    [PreserveSig]
    int Clone(out IStream ppstm);
}
