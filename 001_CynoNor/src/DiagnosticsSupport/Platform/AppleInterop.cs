using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace CynoNor.DiagnosticsSupport.Platform;

/// <summary>
/// A collection of P/invokes and helper methods for macOS native library interactions.
/// </summary>
[SupportedOSPlatform("macos")]
internal static partial class AppleInterop
{
    private const string CoreFoundationLibrary = "/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation";
    private const string FoundationLibrary = "/System/Library/Frameworks/Foundation.framework/Foundation";
    internal const string LibObjCLibrary = "/usr/lib/libobjc.dylib";


    /// <summary>
    /// Selectors are registered once, when the type is initialised.
    /// </summary>
    private static readonly IntPtr sel_iconForFile = sel_registerName("iconForFile:");
    private static readonly IntPtr sel_TiffRepresentation = sel_registerName("TIFFRepresentation");

    #region P/Invokes

    [DllImport(CoreFoundationLibrary)]
    private static extern IntPtr CFBundleGetMainBundle();

    [DllImport(CoreFoundationLibrary)]
    private static extern IntPtr CFBundleGetIdentifier(IntPtr bundle);

    [DllImport(CoreFoundationLibrary)]
    private static extern IntPtr CFStringGetCStringPtr(IntPtr cfString, long encoding);

    [DllImport(CoreFoundationLibrary)]
    private static extern void CFRelease(IntPtr ptr);

    [DllImport(CoreFoundationLibrary)]
    private static extern IntPtr CFRetain(IntPtr ptr);

    [DllImport(LibObjCLibrary)]
    private static extern IntPtr objc_getClass(string name);

    [DllImport(LibObjCLibrary)]
    private static extern IntPtr sel_registerName(string name);

    /// <summary>
    /// Wrapper for sending an Objective-C message without parameters to an object 
    /// (which get's queried first by accessing the obj-c runtime)
    /// </summary>
    /// <param name="receiver">Receiver of this message (instance of a class)</param>
    /// <param name="selector">Selector of the message</param>
    [DllImport(LibObjCLibrary)]
    private static extern IntPtr objc_msgSend(IntPtr receiver, IntPtr selector);

    /// <summary>
    /// Wrapper for sending an Objective-C message with one parameter to an object 
    /// (which get's queried first by accessing the obj-c runtime)
    /// </summary>
    /// <param name="receiver">Receiver of this message (instance of a class)</param>
    /// <param name="selector">Selector of the message</param>
    /// <param name="arg1">Argument that we want to send to ObjC</param>
    [DllImport(LibObjCLibrary)]
    private static extern IntPtr objc_msgSend(IntPtr receiver, IntPtr selector, IntPtr arg1);

    /// <summary>
    /// Wrapper for sending an Objective-C message with two parameters to an object 
    /// (which get's queried first by accessing the obj-c runtime)
    /// </summary>
    /// <param name="receiver">Receiver of this message (instance of a class)</param>
    /// <param name="selector">Selector of the message</param>
    /// <param name="arg1">Argument that we want to send to ObjC</param>
    /// <param name="arg2">Argument that we want to send to ObjC</param>
    [DllImport(LibObjCLibrary)]
    private static extern IntPtr objc_msgSend(IntPtr receiver, IntPtr selector, int arg1, IntPtr arg2);

    /// <summary>
    /// Same as other overloads of objc_msgSend just explicitly typed as IntPtr to avoid any copying and 
    /// corrupting any data structures
    /// </summary>
    [DllImport(LibObjCLibrary, EntryPoint = "objc_msgSend")]
    private static extern IntPtr objc_msgSend_IntPtr(
        IntPtr receiver,
        IntPtr selector,
        IntPtr arg);

    [DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr
            CFDataGetLength(IntPtr cfData);

    [DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
    private static unsafe extern void
            CFDataGetBytes(IntPtr cfData, CFRange range, byte* buffer);

    #endregion

    /// <summary>
    /// Must match CoreFoundation's CFRange layout: two pointer-sized CFIndex fields in this order.
    /// </summary>
    private struct CFRange
    {
        public IntPtr Location;
        public IntPtr Length;

        public CFRange(nint location, nint length)
        {
            Location = location;
            Length = length;
        }
    }

    public static string? GetMainBundleIdentifier()
    {
        var mainBundle = CFBundleGetMainBundle();
        if (mainBundle == IntPtr.Zero)
        {
            return null;
        }

        var idPtr = CFBundleGetIdentifier(mainBundle);
        if (idPtr == IntPtr.Zero)
        {
            return null;
        }

        // The identifier follows the Get rule, so it is retained here to balance the release below.
        CFRetain(idPtr);

        try
        {
            // This returns null when the string has no direct UTF-8 buffer, and the method then
            // returns null rather than converting.
            var cStringPtr = CFStringGetCStringPtr(idPtr, 0x08000100); // UTF8 encoding

            return cStringPtr != IntPtr.Zero ? Marshal.PtrToStringUTF8(cStringPtr) : null;
        }
        finally
        {
            CFRelease(idPtr);
        }
    }

    /// <summary>
    /// Gets the main bundle's Finder icon and re-encodes it from TIFF to PNG. Any nil along the
    /// chain returns null.
    /// </summary>
    public static unsafe Stream? GetAppIconStream()
    {
        var nsBundleClass = objc_getClass("NSBundle");
        var mainBundleSelector = sel_registerName("mainBundle");
        var mainBundle = objc_msgSend(nsBundleClass, mainBundleSelector);

        if (mainBundle == IntPtr.Zero)
        {
            return null;
        }

        var bundlePathSelector = sel_registerName("bundlePath");
        var bundlePath = objc_msgSend(mainBundle, bundlePathSelector);

        if (bundlePath == IntPtr.Zero)
        {
            return null;
        }

        var workspace = objc_msgSend(objc_getClass("NSWorkspace"), sel_registerName("sharedWorkspace"));

        if (workspace == IntPtr.Zero)
        {
            return null;
        }

        var iconForFile = objc_msgSend_IntPtr(
            workspace,
            sel_iconForFile,
            bundlePath
        );

        if (iconForFile == IntPtr.Zero)
        {
            return null;
        }

        var tiffData = objc_msgSend(iconForFile, sel_TiffRepresentation);
        if (tiffData == IntPtr.Zero)
        {
            return null;
        }

        // Create NSBitmapImageRep
        var bitmapRep = objc_msgSend(
            objc_msgSend(objc_getClass("NSBitmapImageRep"), sel_registerName("alloc")),
            sel_registerName("initWithData:"),
            tiffData);

        if (bitmapRep == IntPtr.Zero)
        {
            return null;
        }

        // representationUsingType:NSBitmapImageFileTypePNG properties:null
        var pngData = objc_msgSend(
            bitmapRep,
            sel_registerName("representationUsingType:properties:"),
            4, // NSBitmapImageFileTypePNG
            IntPtr.Zero
        );

        if (pngData == IntPtr.Zero)
        {
            return null;
        }

        // NSData is toll-free bridged to CFData, so the CF accessors work on the Objective-C
        // object. The length is a CFIndex narrowed to int.
        var pngLength = (int)CFDataGetLength(pngData);
        var pngBytes = new byte[pngLength];

        // The array is pinned so the native copy writes into memory the GC cannot move.
        fixed (byte* pinnedArrayPointer = pngBytes)
        {
            CFDataGetBytes(pngData, new CFRange(0, pngLength), pinnedArrayPointer);
        }

        // publiclyVisible is true, so callers can use GetBuffer. The stream starts at position 0.
        return new MemoryStream(pngBytes, 0, pngBytes.Length, true, true);
    }
}
