/*
 * Supplies COM interface implementations for the WIC bitmap, WIC stream and IStream interfaces,
 * for use with ComWrappers. The first two hold default interface methods that throw
 * UnreachableException if they are reached. IStreamImplementation exposes static entry points that
 * native code calls through a function pointer with the member-function convention. Each one
 * recovers the managed IStream behind the dispatch pointer, forwards the call, and returns its
 * result as an HRESULT-style int, turning any exception into a failure code so that it never
 * crosses into native code.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

/// <summary>
/// DynamicInterfaceCastableImplementation lets the runtime use this interface's bodies when an
/// object implementing IDynamicInterfaceCastable is cast to IWICBitmap.
/// </summary>
[DynamicInterfaceCastableImplementation]
internal interface IWICBitmapImplementation : IWICBitmap
{
    void GetSize(out uint puiWidth, out uint puiHeight)
    {
        throw new System.Diagnostics.UnreachableException();
    }
}

/// <summary>
/// Each member has an IStream-style signature returning an int status, and every body throws, so no
/// stream operation is served from here.
/// </summary>
[DynamicInterfaceCastableImplementation]
internal interface IWICStreamImplementation : IWICStream
{
    int Read(byte[] pv, int cb, out int pcbRead) { throw new System.Diagnostics.UnreachableException(); }
    int Write(byte[] pv, int cb, out int pcbWritten)   { throw new System.Diagnostics.UnreachableException(); }
    int Seek(long dlibMove, int dwOrigin, out ulong plibNewPosition) { throw new System.Diagnostics.UnreachableException();}
    int SetSize(ulong libNewSize) { throw new System.Diagnostics.UnreachableException();}
    int CopyTo(IStream pstm, ulong cb, out ulong pcbRead, out ulong pcbWritten) { throw new System.Diagnostics.UnreachableException();}
    int Commit(int grfCommitFlags) { throw new System.Diagnostics.UnreachableException();}
    int Revert() { throw new System.Diagnostics.UnreachableException();}
    int LockRegion(ulong libOffset, ulong cb, int dwLockType) { throw new System.Diagnostics.UnreachableException();}
    int UnlockRegion(ulong libOffset, ulong cb, int dwLockType) { throw new System.Diagnostics.UnreachableException();}
    int Stat(nint pstatstg, int grfStatFlag) { throw new System.Diagnostics.UnreachableException();}
    int Clone(out IStream ppstm) { throw new System.Diagnostics.UnreachableException();}
}

[DynamicInterfaceCastableImplementation]
internal interface IStreamImplementation : IStream
{
    /// <summary>
    /// UnmanagedCallersOnly forbids calling this from managed code, so native callers can reach it
    /// only through its address.
    /// </summary>
    [UnmanagedCallersOnly(CallConvs = [typeof(CallConvMemberFunction)])]
    internal static unsafe int ABI_SetSize(ComWrappers.ComInterfaceDispatch* __this_native, ulong libNewSize)
    {
        int __retVal = 0;
        try
        {
            // GetInstance maps the ComInterfaceDispatch pointer back to the wrapped managed
            // object, so the call runs on that object.
            __retVal = ComWrappers.ComInterfaceDispatch.GetInstance<IStream>(__this_native).SetSize(libNewSize);
        }
        catch (Exception __exception)
        {
            // Exceptions cannot unwind through an UnmanagedCallersOnly method, so they are
            // converted to a failing HRESULT here instead.
            __retVal = ExceptionAsHResultMarshaller<int>.ConvertToUnmanaged(__exception);
        }
        return __retVal;
    }

    [UnmanagedCallersOnly(CallConvs = [typeof(CallConvMemberFunction)])]
    internal static unsafe int ABI_Commit(ComWrappers.ComInterfaceDispatch* __this_native, int grfCommitFlags)
    {
        int __retVal = 0;

        try
        {
            __retVal = ComWrappers.ComInterfaceDispatch.GetInstance<IStream>(__this_native).Commit(grfCommitFlags);
        }
        catch (Exception __exception)
        {
            __retVal = ExceptionAsHResultMarshaller<int>.ConvertToUnmanaged(__exception);
        }
        return __retVal;
    }

    [UnmanagedCallersOnly(CallConvs = [typeof(CallConvMemberFunction)])]
    internal static unsafe int ABI_Revert(ComWrappers.ComInterfaceDispatch* __this_native)
    {
        int __retVal = 0;
        try
        {
            // As with the other entry points, the IStream result passes through unchanged, so
            // whatever Revert returns reaches the native caller as is.
            __retVal = ComWrappers.ComInterfaceDispatch.GetInstance<IStream>(__this_native).Revert();
        }
        catch (Exception __exception)
        {
            __retVal = ExceptionAsHResultMarshaller<int>.ConvertToUnmanaged(__exception);
        }
        return __retVal;
    }

    [UnmanagedCallersOnly(CallConvs = [typeof(CallConvMemberFunction)])]
    internal static unsafe int ABI_LockRegion(ComWrappers.ComInterfaceDispatch* __this_native, ulong libOffset, ulong cb, int dwLockType)
    {
        int __retVal = 0;
        try
        {
            __retVal = ComWrappers.ComInterfaceDispatch.GetInstance<IStream>(__this_native).LockRegion(libOffset, cb, dwLockType);
        }
        catch (Exception __exception)
        {
            __retVal = ExceptionAsHResultMarshaller<int>.ConvertToUnmanaged(__exception);
        }
        return __retVal;
    }

    [UnmanagedCallersOnly(CallConvs = [typeof(CallConvMemberFunction)])]
    internal static unsafe int ABI_UnlockRegion(ComWrappers.ComInterfaceDispatch* __this_native, ulong libOffset, ulong cb, int dwLockType)
    {
        int __retVal = 0;
        try
        {
            __retVal = ComWrappers.ComInterfaceDispatch.GetInstance<IStream>(__this_native).UnlockRegion(libOffset, cb, dwLockType);
        }
        catch (Exception __exception)
        {
            __retVal = ExceptionAsHResultMarshaller<int>.ConvertToUnmanaged(__exception);
        }
        return __retVal;
    }

    [UnmanagedCallersOnly(CallConvs = [typeof(CallConvMemberFunction)])]
    internal static unsafe int ABI_Stat(ComWrappers.ComInterfaceDispatch* __this_native, nint pstatstg, int grfStatFlag)
    {
        int __retVal = 0;
        try
        {
            // pstatstg stays a raw address, and nothing here marshals the structure it points to.
            __retVal = ComWrappers.ComInterfaceDispatch.GetInstance<IStream>(__this_native).Stat(pstatstg, grfStatFlag);
        }
        catch (Exception __exception)
        {
            __retVal = ExceptionAsHResultMarshaller<int>.ConvertToUnmanaged(__exception);
        }
        return __retVal;
    }

    /// <summary>
    /// FixedAddressValueType keeps this static field at one address, so a pointer taken to it does
    /// not go stale when the garbage collector moves objects.
    /// </summary>
    [FixedAddressValueType]
    public static readonly dk Vtable;
}
