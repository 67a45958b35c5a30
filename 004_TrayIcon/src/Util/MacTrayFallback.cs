using System;
using System.Runtime.InteropServices;
using static TrayIcon.Util.OSNotification.MacNative;

namespace TrayIcon.Util
{
    /// <summary>
    /// A tray presence without Avalonia for macOS: a status bar item with a Quit menu, kept alive
    /// by the NSApplication run loop until Quit terminates the process.
    /// </summary>
    public static class MacTrayFallback
    {
        private const long NSApplicationActivationPolicyAccessory = 1;
        private const double NSVariableStatusItemLength = -1;

        [DllImport("/usr/lib/libobjc.A.dylib", EntryPoint = "objc_msgSend")]
        private static extern void SendVoidLong(nint receiver, nint selector, long argument);

        [DllImport("/usr/lib/libobjc.A.dylib", EntryPoint = "objc_msgSend")]
        private static extern nint SendIntPtrDouble(nint receiver, nint selector, double argument);

        [DllImport("/usr/lib/libobjc.A.dylib", EntryPoint = "objc_msgSend")]
        private static extern nint SendIntPtr3(nint receiver, nint selector, nint first, nint second, nint third);

        public static void Run()
        {
            nint app = SendIntPtr(objc_getClass("NSApplication"), sel_registerName("sharedApplication"));
            SendVoidLong(app, sel_registerName("setActivationPolicy:"), NSApplicationActivationPolicyAccessory);

            nint statusBar = SendIntPtr(objc_getClass("NSStatusBar"), sel_registerName("systemStatusBar"));
            nint statusItem = SendIntPtrDouble(statusBar, sel_registerName("statusItemWithLength:"), NSVariableStatusItemLength);
            // The status item is released when its count drops to zero, so keep one reference.
            SendIntPtr(statusItem, sel_registerName("retain"));

            nint button = SendIntPtr(statusItem, sel_registerName("button"));
            if (button != IntPtr.Zero)
            {
                SendVoid(button, sel_registerName("setTitle:"), CreateNSString("Club Notification Center"));
            }

            nint menu = SendIntPtr(SendIntPtr(objc_getClass("NSMenu"), sel_registerName("alloc")), sel_registerName("init"));
            nint quitItem = SendIntPtr3(
                SendIntPtr(objc_getClass("NSMenuItem"), sel_registerName("alloc")),
                sel_registerName("initWithTitle:action:keyEquivalent:"),
                CreateNSString("Quit"),
                sel_registerName("terminate:"),
                CreateNSString("q"));
            // With the application as target, terminate: ends the run loop and the process.
            SendVoid(quitItem, sel_registerName("setTarget:"), app);
            SendVoid(menu, sel_registerName("addItem:"), quitItem);
            SendVoid(statusItem, sel_registerName("setMenu:"), menu);

            SendIntPtr(app, sel_registerName("run"));
        }
    }
}
