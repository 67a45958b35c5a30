/*
 * Declares the WIC frame encoder, which takes an image's size, pixel format and pixel rows before
 * Commit, through generated wrappers that throw on failing HRESULTs.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

[GeneratedComInterface(Options = ComInterfaceOptions.ComObjectWrapper)]
[Guid("00000105-a8f2-4877-ba0a-fd2b6645fb94")]
partial interface IWICBitmapFrameEncode
{
    unsafe void Initialize(nint pIEncoderOptions);

    unsafe void SetSize(uint uiWidth, uint uiHeight);

    unsafe void SetResolution(double dpiX, double dpiY);

    unsafe void SetPixelFormat(ref Guid pPixelFormat);

    void SetColorContexts(uint cCount, nint ppIColorContext);

    void SetPalette(nint pIPalette);

    void SetThumbnail(IWICBitmapSource pIThumbnail);

    /// <summary>
    /// cbBufferSize sets how many bytes of pbPixels are marshalled; lineCount and cbStride tell the
    /// encoder how those bytes split into rows.
    /// </summary>
    void WritePixels(uint lineCount, uint cbStride, uint cbBufferSize, [MarshalUsing(CountElementName = nameof(cbBufferSize))] byte[] pbPixels);

    void WriteSource(IWICBitmapSource pIBitmapSource, nint prc);

    void Commit();

    void GetMetadataQueryWriter(out nint ppIMetadataQueryWriter);
}
