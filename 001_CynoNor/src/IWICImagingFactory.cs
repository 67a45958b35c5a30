/*
 * Declares the WIC imaging factory, the entry point that creates encoders, streams and bitmaps
 * through generated COM wrappers. Members are written in vtable order, so none may be moved or
 * dropped. Calls without PreserveSig turn failing HRESULTs into exceptions, and where a method
 * returns an interface, the native last out parameter has become that return value.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

[GeneratedComInterface(Options = ComInterfaceOptions.ComObjectWrapper)]
[Guid("ec5ec8a9-c395-4314-9c77-54d7a935ff70")]
internal unsafe partial interface IWICImagingFactory
{
    /// <summary>
    /// The file name is marshalled as a null-terminated UTF-16 string; the decoder comes back as a
    /// raw pointer, not a typed wrapper.
    /// </summary>
    unsafe void CreateDecoderFromFilename([MarshalAs(UnmanagedType.LPWStr)] string wzFilename, nint pguidVendor, int dwDesiredAccess, nint metadataOptions, out nint ppIDecoder);

    void CreateDecoderFromStream(IStream pIStream, nint pguidVendor, nint metadataOptions, out nint ppIDecoder);

    unsafe void CreateDecoderFromFileHandle(nuint hFile, nint pguidVendor, nint metadataOptions, out nint ppIDecoder);

    unsafe void CreateComponentInfo(ref Guid clsidComponent, out nint ppIInfo);

    unsafe void CreateDecoder(ref Guid guidContainerFormat, nint pguidVendor, out nint ppIDecoder);

    /// <summary>
    /// The container format GUID goes by reference as a native pointer; the encoder returned is a
    /// typed wrapper ready for Initialize with an IStream.
    /// </summary>
    unsafe IWICBitmapEncoder CreateEncoder(ref Guid guidContainerFormat, nint pguidVendor);

    void CreatePalette(out nint ppIPalette);

    void CreateFormatConverter(out nint ppIFormatConverter);

    unsafe void CreateBitmapScaler(out nint ppIBitmapScaler);

    unsafe void CreateBitmapClipper(out nint ppIBitmapClipper);

    unsafe void CreateBitmapFlipRotator(out nint ppIBitmapFlipRotator);

    unsafe IWICStream CreateStream();

    unsafe void CreateColorContext(out nint ppIWICColorContext);

    unsafe void CreateColorTransformer(out nint ppIWICColorTransform);

    void CreateBitmap(ushort uiWidth, ushort uiHeight, ref Guid pixelFormat, nint option, out nint ppIBitmap);

    unsafe void CreateBitmapFromSource(nint pIBitmapSource, nint option, out nint ppIBitmap);

    unsafe void CreateBitmapFromSourceRect(nint pIBitmapSource, ushort x, ushort y, ushort width, ushort height, out nint ppIBitmap);

    unsafe void CreateBitmapFromMemory(ushort uiWidth, ushort uiHeight, ref Guid pixelFormat, ushort cbStride, ushort cbBufferSize, nint pbBuffer, out nint ppIBitmap);

    unsafe void CreateBitmapFromHBITMAP(nint hBitmap, nint hPalette, nint options, out nint ppIBitmap);

    /// <summary>
    /// Wraps an icon handle as a WIC bitmap; the handle stays a plain nint with no marshalling.
    /// </summary>
    unsafe IWICBitmap CreateBitmapFromHICON(nint hIcon);

    unsafe void CreateComponentEnumerator(int componentTypes, int options, out nint ppIEnumUnknown);

    unsafe void CreateFastMetadataEncoderFromDecoder(nint pIDecoder, out nint ppIFastEncoder);

    unsafe void CreateFastMetadataEncoderFromFrameDecode(nint pIFrameDecoder, out nint ppIFastEncoder);

    unsafe void CreateQueryWriter(ref Guid guidMetadataFormat, nint pguidVendor, out nint ppIQueryWriter);

    unsafe void CreateQueryWriterFromReader(nint pIQueryReader, nint pguidVendor, out nint ppIQueryWriter);
}
