using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

[GeneratedComInterface(Options = ComInterfaceOptions.ComObjectWrapper)]
[Guid("135FF860-22B7-4DDF-B0F6-218F4F299A43")]
internal partial interface IWICStream : IStream
{
    /// <summary>
    /// First slot after IStream's; the stream then writes through to pIStream.
    /// </summary>
    void InitializeFromIStream(IStream pIStream);
}
