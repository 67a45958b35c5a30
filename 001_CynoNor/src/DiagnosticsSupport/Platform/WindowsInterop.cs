/*
 * Turns the running executable's first icon into PNG bytes on Windows. GetAppIconStream extracts a
 * large icon handle with ExtractIconEx and wraps a new MemoryStream in MemoryStreamIStream. It
 * then passes both to WritePngIconToStream, which uses the Windows Imaging Component factory over
 * COM to encode the icon as PNG into that stream. Icon handles are destroyed in a finally block
 * whether encoding succeeds, returns null or throws.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using System.Runtime.Versioning;


namespace CynoNor.DiagnosticsSupport.Platform;

[SupportedOSPlatform("windows")]
static unsafe class WindowsInterop
{
    [DllImport("Shell32.dll", EntryPoint = "ExtractIconEx", CharSet = CharSet.Auto)]
    private static extern int ExtractIconEx(
        char* lpszFile,
        int nIconIndex,
        IntPtr* phiconLarge,    // array of IntPtr
        IntPtr* phiconSmall,    // array of IntPtr
        uint nIcons);
        
    public static readonly Guid IID_IWICImagingFactory =
        new Guid(0xec5ec8a9, 0xc395, 0x4314, 0x9c, 0x77, 0x54, 0xd7, 0xa9, 0x35, 0xff, 0x70);

    public static readonly Guid CLSID_WICImagingFactory2 =
        new Guid(0x317d06e8, 0x5f24, 0x433d, 0xbd, 0xf7, 0x79, 0xce, 0x68, 0xd8, 0xab, 0xc2);

    public static readonly Guid GUID_ContainerFormatPng =
        new Guid(0x1b7cfaf4, 0x713f, 0x473c, 0xbb, 0xcd, 0x61, 0x37, 0x42, 0x5f, 0xae, 0xaf);

    [DllImport("ole32.dll")]
    private static extern int CoCreateInstance(
        Guid* rclsid,
        IntPtr pUnkOuter,
        uint dwClsContext,
        Guid* riid,
        IntPtr* ppv);


    [DllImport("user32.dll")]
    private static extern bool DestroyIcon(IntPtr hIcon);

    public static Stream? GetAppIconStream()
    {
        // One-element arrays because only the icon at index 0 is requested; slots stay 0 when
        // nothing is extracted, which the finally block relies on.
        var iconHandles = new IntPtr[1];
        var smallIconHandles = new IntPtr[1];
            
        try
        {
            var path = Process.GetCurrentProcess().MainModule?.FileName;
            fixed (char* pPath = path)
            {
                fixed (IntPtr* pIconPtrs = iconHandles)
                {
                    fixed (IntPtr* pSmallIconPtrs = smallIconHandles)
                    {
                        // A result below 1 means no icon was extracted; the large handle is
                        // checked too because only it is encoded.
                        if (ExtractIconEx(pPath, 0, pIconPtrs, pSmallIconPtrs, 1) < 1 || iconHandles[0] == 0)
                        {
                            return null;
                        }
                    }
                }
            }
            
            var stream = new MemoryStream();
            var iStream = new MemoryStreamIStream(stream);
            WritePngIconToStream(iconHandles[0], iStream);
            // The encoder leaves the position at the end, so the stream is rewound for the caller
            // to read the PNG from its first byte.
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }
        finally
        {
            // Both the large and the small handle are released, even though only the large one is
            // used.
            if (iconHandles[0] != 0)
            {
                DestroyIcon(iconHandles[0]);
            }

            if (smallIconHandles[0] != 0)
            {
                DestroyIcon(smallIconHandles[0]);
            }
        }
    }

    private static void WritePngIconToStream(nint hIcon, IStream stream)
    {
        // The GUIDs are copied into locals so their addresses can be taken for the pointer
        // parameters of CoCreateInstance.
        var factoryCreateGuid = CLSID_WICImagingFactory2;
        var factoryGuid = IID_IWICImagingFactory;
        nint factoryPtr;
        int factoryResult = CoCreateInstance(&factoryCreateGuid, 0, 1, &factoryGuid, &factoryPtr);
        // A negative HRESULT means the factory could not be created.
        if (factoryResult < 0)
            throw new COMException("Failed to create WIC factory", factoryResult);
        
        var factory = ComInterfaceMarshaller<IWICImagingFactory>.ConvertToManaged((void*)factoryPtr);
        var bitmap = factory.CreateBitmapFromHICON(hIcon);
        // The WIC stream wraps the managed IStream, so the encoder's output lands in the caller's
        // MemoryStream.
        var iStreamWrapper = factory.CreateStream();
        iStreamWrapper.InitializeFromIStream(stream);
        var pngFormat = GUID_ContainerFormatPng;
        var encoder = factory.CreateEncoder(ref pngFormat, IntPtr.Zero);

        uint cacheOption = 2; // WICBitmapEncoderNoCache
        encoder.Initialize(iStreamWrapper, cacheOption);

        // A single frame holds the icon bitmap.
        encoder.CreateNewFrame(out var frame, IntPtr.Zero);

        frame.Initialize(IntPtr.Zero);
        frame.WriteSource(bitmap, IntPtr.Zero);

        // Commits run from the inside out: the frame first, then the encoder, then the stream
        // wrapper.
        frame.Commit();
        encoder.Commit();
        iStreamWrapper.Commit(0);
    }
}
