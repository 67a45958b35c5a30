using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

/// <summary>
/// Only used as a bitmap source; IWICBitmapSource declares just its first slot, so no own slots follow.
/// </summary>
[GeneratedComInterface(Options = ComInterfaceOptions.ComObjectWrapper)]
[Guid("00000121-a8f2-4877-ba0a-fd2b6645fb94")]
partial interface IWICBitmap : IWICBitmapSource
{
}
