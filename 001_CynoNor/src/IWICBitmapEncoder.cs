/*
 * Declares the WIC bitmap encoder for calls into native COM only, since ComObjectWrapper generates
 * no managed implementation side; failing HRESULTs surface as exceptions.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

[GeneratedComInterface(Options = ComInterfaceOptions.ComObjectWrapper)]
[Guid("00000103-a8f2-4877-ba0a-fd2b6645fb94")]
partial interface IWICBitmapEncoder
{
    /// <summary>
    /// Declaration order sets the vtable slots, so members stay in this sequence even when unused.
    /// </summary>
    unsafe void Initialize(IStream pIStream, uint cacheOption);

    void GetContainerFormat(out Guid pguidContainerFormat);

    void GetEncoderInfo(out nint ppIEncoderInfo);

    void SetColorContexts(uint cCount, nint ppIColorContext);

    void SetPalette(nint pIPalette);

    void SetThumbnail(nint pIThumbnail);

    void SetPreview(nint pIPreview);

    unsafe void CreateNewFrame(out IWICBitmapFrameEncode ppIFrameEncode, nint ppIEncoderOptions);

    void Commit();

    void GetMetadataQueryWriter(out nint ppIMetadataQueryWriter);
}
