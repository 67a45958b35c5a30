/*
 * Declares the WIC bitmap source interface so an image's pixel width and height can be read
 * through generated interop.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

[GeneratedComInterface(Options = ComInterfaceOptions.ComObjectWrapper)]
[Guid("00000120-a8f2-4877-ba0a-fd2b6645fb94")]
partial interface IWICBitmapSource
{
    unsafe void GetSize(out uint puiWidth, out uint puiHeight);
}
