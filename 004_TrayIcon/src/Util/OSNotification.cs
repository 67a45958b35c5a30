/*
 * Shows a desktop notification on whichever of Linux, Windows or macOS is running, and does
 * nothing on any other platform. Linux hands the text to notify-send. Windows runs a PowerShell
 * script that shows a WinRT toast built from XML passed through environment variables, and falls
 * back to a Windows Forms balloon when no process is returned or the script exits non-zero. macOS
 * first tries NSUserNotificationCenter through raw Objective-C runtime calls and confirms delivery
 * by polling, then falls back to an osascript notification. The native path creates its delegate
 * object once and keeps it in a static field that every later call reuses.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace TrayIcon.Util
{
    public static class OSNotification
    {
        /// <summary>
        /// Thin P/Invoke layer over libobjc. objc_msgSend is declared several times under different
        /// names because each message needs its own argument and return types at the native
        /// boundary.
        /// </summary>
        internal static class MacNative
        {
            [DllImport("/usr/lib/libobjc.A.dylib")]
            public static extern nint objc_getClass(string name);

            [DllImport("/usr/lib/libobjc.A.dylib")]
            private static extern nint objc_allocateClassPair(nint superclass, string name, nint extraBytes);

            [DllImport("/usr/lib/libobjc.A.dylib")]
            private static extern void objc_registerClassPair(nint cls);

            [DllImport("/usr/lib/libobjc.A.dylib")]
            private static extern bool class_addMethod(nint cls, nint name, nint imp, string types);

            [DllImport("/usr/lib/libobjc.A.dylib")]
            public static extern nint sel_registerName(string name);

            [DllImport("/usr/lib/libobjc.A.dylib", EntryPoint = "objc_msgSend")]
            public static extern nint SendIntPtr(nint receiver, nint selector);

            [DllImport("/usr/lib/libobjc.A.dylib", EntryPoint = "objc_msgSend")]
            public static extern void SendVoid(nint receiver, nint selector, nint argument);

            [DllImport("/usr/lib/libobjc.A.dylib", EntryPoint = "objc_msgSend")]
            [return: MarshalAs(UnmanagedType.I1)]
            private static extern bool SendBool(nint receiver, nint selector, nint argument);

            [DllImport("/usr/lib/libobjc.A.dylib", EntryPoint = "objc_msgSend")]
            private static extern nuint SendUIntPtr(nint receiver, nint selector);

            [DllImport("/usr/lib/libobjc.A.dylib", EntryPoint = "objc_msgSend", CharSet = CharSet.Ansi)]
            private static extern nint SendUtf8String(nint receiver, nint selector, [MarshalAs(UnmanagedType.LPUTF8Str)] string argument);

            /// <summary>
            /// Cdecl with a one-byte bool return, matching the "c" (char) return in the "c@:@@"
            /// type encoding given to class_addMethod.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.I1)]
            private delegate bool ShouldPresentNotificationDelegate(nint self, nint cmd, nint notificationCenter, nint notification);

            /// <summary>
            /// Answering true for every notification asks the center to present it even while the
            /// app is frontmost. The delegate is kept in a static readonly field so it stays
            /// reachable, and the function pointer taken from it stays valid for as long as native
            /// code may call it.
            /// </summary>
            private static readonly ShouldPresentNotificationDelegate ShouldPresentNotification =
                (_, _, _, _) => true;

            private static readonly nint ShouldPresentNotificationPtr =
                Marshal.GetFunctionPointerForDelegate(ShouldPresentNotification);

            /// <summary>
            /// Zero until a delegate object has been created. After that, every later call reuses
            /// it, and it is never released.
            /// </summary>
            private static nint notificationDelegateInstance = IntPtr.Zero;

            /// <summary>
            /// Objective-C class names are global to the process, so the class is first looked up
            /// by name and only allocated and registered when absent. A second allocation under the
            /// same name would fail. The setDelegate: message runs on every call, even when the
            /// instance already existed, so the center's delegate is set again each time.
            /// </summary>
            public static void EnsureNotificationDelegate(nint center)
            {
                if (notificationDelegateInstance == IntPtr.Zero)
                {
                    nint delegateClass = objc_getClass("TrayIconNotificationCenterDelegate");
                    if (delegateClass == IntPtr.Zero)
                    {
                        nint nsObjectClass = objc_getClass("NSObject");
                        if (nsObjectClass != IntPtr.Zero)
                        {
                            delegateClass = objc_allocateClassPair(
                                nsObjectClass,
                                "TrayIconNotificationCenterDelegate",
                                IntPtr.Zero);

                            if (delegateClass != IntPtr.Zero)
                            {
                                // The encoding "c@:@@" reads as a char return, then self, _cmd and
                                // two object arguments (the center and the notification). This
                                // matches the four-argument delegate above.
                                class_addMethod(
                                    delegateClass,
                                    sel_registerName("userNotificationCenter:shouldPresentNotification:"),
                                    ShouldPresentNotificationPtr,
                                    "c@:@@");
                                // Registration must follow class_addMethod and come before any
                                // alloc. Methods are added to the pair before it is registered.
                                objc_registerClassPair(delegateClass);
                            }
                        }
                    }

                    if (delegateClass != IntPtr.Zero)
                    {
                        // alloc then init is the usual two-step creation. The result is kept for
                        // the rest of the process.
                        nint alloc = SendIntPtr(delegateClass, sel_registerName("alloc"));
                        notificationDelegateInstance = SendIntPtr(alloc, sel_registerName("init"));
                    }
                }

                if (notificationDelegateInstance != IntPtr.Zero)
                {
                    SendVoid(center, sel_registerName("setDelegate:"), notificationDelegateInstance);
                }
            }

            /// <summary>
            /// Gives the baseline count for WaitForDeliveredNotification. A nil array reads as
            /// zero.
            /// </summary>
            public static nuint DeliveredNotificationCount(nint center)
            {
                nint deliveredNotifications = SendIntPtr(center, sel_registerName("deliveredNotifications"));
                if (deliveredNotifications == IntPtr.Zero)
                {
                    return UIntPtr.Zero;
                }

                return SendUIntPtr(deliveredNotifications, sel_registerName("count"));
            }

            /// <summary>
            /// Polls up to 8 times, sleeping 250 ms after each miss, so a failed wait takes about 2
            /// seconds. Success comes either when the delivered list holds this exact object, or
            /// when its count has grown past the baseline. For example, with a baseline of 3, a
            /// count of 4 returns true even if containsObject: misses.
            /// </summary>
            public static bool WaitForDeliveredNotification(nint center, nint notification, nuint previousCount)
            {
                // Selectors are looked up once, before the loop, and reused on each attempt.
                nint deliveredNotificationsSelector = sel_registerName("deliveredNotifications");
                nint containsObjectSelector = sel_registerName("containsObject:");
                nint countSelector = sel_registerName("count");

                for (var attempt = 0; attempt < 8; attempt++)
                {
                    nint deliveredNotifications = SendIntPtr(center, deliveredNotificationsSelector);
                    if (deliveredNotifications != IntPtr.Zero)
                    {
                        if (SendBool(deliveredNotifications, containsObjectSelector, notification))
                        {
                            return true;
                        }

                        nuint currentCount = SendUIntPtr(deliveredNotifications, countSelector);
                        // Both counts are widened to UInt64 so the comparison does not depend on
                        // pointer size.
                        if (currentCount.ToUInt64() > previousCount.ToUInt64())
                        {
                            return true;
                        }
                    }

                    // The sleep also runs after the eighth check, which adds one last 250 ms
                    // before returning false.
                    Thread.Sleep(250);
                }

                return false;
            }

            /// <summary>
            /// Returns zero when the NSString class or the alloc result is missing. Otherwise the
            /// managed string is marshaled as UTF-8 into initWithUTF8String:.
            /// </summary>
            public static nint CreateNSString(string value)
            {
                nint stringClass = objc_getClass("NSString");
                if (stringClass == IntPtr.Zero)
                {
                    return IntPtr.Zero;
                }

                nint alloc = SendIntPtr(stringClass, sel_registerName("alloc"));
                if (alloc == IntPtr.Zero)
                {
                    return IntPtr.Zero;
                }

                // The LPUTF8Str marshaling on SendUtf8String passes a UTF-8 copy, so non-ASCII
                // titles keep their characters.
                return SendUtf8String(alloc, sel_registerName("initWithUTF8String:"), value);
            }
        }

        /// <summary>
        /// Null title or body become "" on every path. Linux passes both as separate arguments
        /// through the argument list, with no shell in between, and does not wait for the process.
        /// Exceptions from starting a process are not caught here.
        /// </summary>
        public static void Send(string title, string body)
        {
            if (OperatingSystem.IsLinux())
            {
                Process.Start("notify-send", new[] { title ?? "", body ?? "" });
            }
            else if (OperatingSystem.IsWindows())
            {
                SendWindowsNotification(title, body);
            }
            else if (OperatingSystem.IsMacOS())
            {
                SendMacNotification(title, body);
            }
        }

        /// <summary>
        /// Blocks the caller until PowerShell exits, which takes at least the script's 1.2-second
        /// sleep when the toast succeeds. The toast XML and app id travel in environment variables
        /// rather than in the command line.
        /// </summary>
        private static void SendWindowsNotification(string title, string body)
        {
            var xml = BuildWindowsToastXml(title, body);
            // ErrorActionPreference Stop turns any failure inside try into the catch, so exit 1 is
            // the signal that sends the caller to the balloon fallback.
            var script = @"$ErrorActionPreference = 'Stop'
try {
  Add-Type -AssemblyName System.Runtime.WindowsRuntime
  $XML = [Windows.Data.Xml.Dom.XmlDocument, Windows.Data.Xml.Dom.XmlDocument, ContentType=WindowsRuntime]::new()
  $XML.LoadXml($env:TRAYICON_TOAST_XML)
  $Toast = [Windows.UI.Notifications.ToastNotification, Windows.UI.Notifications, ContentType=WindowsRuntime]::new($XML)
  [Windows.UI.Notifications.ToastNotificationManager, Windows.UI.Notifications, ContentType=WindowsRuntime]::CreateToastNotifier($env:TRAYICON_APP_ID).Show($Toast)
  Start-Sleep -Milliseconds 1200
  exit 0
} catch {
  exit 1
}";

            // -EncodedCommand expects Base64 of UTF-16LE text, which is what Encoding.Unicode
            // produces.
            var encoded = Convert.ToBase64String(Encoding.Unicode.GetBytes(script));
            var process = Process.Start(new ProcessStartInfo("powershell.exe")
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                ArgumentList = {
                    "-NoProfile",
                    "-NonInteractive",
                    "-WindowStyle",
                    "Hidden",
                    "-ExecutionPolicy",
                    "Bypass",
                    "-EncodedCommand",
                    encoded
                },
                EnvironmentVariables =
                {
                    ["TRAYICON_TOAST_XML"] = xml,
                    ["TRAYICON_APP_ID"] = Constants.NotificationAppId
                }
            });

            // A null process and a non-zero exit code both lead to the same balloon fallback.
            if (process == null)
            {
                SendWindowsBalloonFallback(title, body);
                return;
            }

            process.WaitForExit();
            if (process.ExitCode != 0)
            {
                SendWindowsBalloonFallback(title, body);
            }
        }

        /// <summary>
        /// The logo is chosen in this order: the registered path, if it is non-blank and the file
        /// exists; otherwise the resolved asset path, which is not checked for existence; and no
        /// image element at all when that is blank. For example, the title "A &amp; B" becomes
        /// &lt;text&gt;A &amp;amp; B&lt;/text&gt;.
        /// </summary>
        private static string BuildWindowsToastXml(string title, string body)
        {
            var logoPath = WindowsToastRegistration.RegisteredLogoPath;
            if (string.IsNullOrWhiteSpace(logoPath) || !File.Exists(logoPath))
            {
                logoPath = NotificationAssetPaths.Resolve(Constants.NotificationIconRelativePath);
            }

            var escapedTitle = EscapeToastXml(title ?? "");
            var escapedBody = EscapeToastXml(body ?? "");
            var logoXml = string.IsNullOrWhiteSpace(logoPath)
                ? string.Empty
                : $"<image placement=\"appLogoOverride\" src=\"{EscapeToastXml(logoPath)}\"/>";

            return $"<toast><visual><binding template=\"ToastGeneric\"><text>{escapedTitle}</text><text>{escapedBody}</text>{logoXml}</binding></visual></toast>";
        }

        /// <summary>
        /// The &amp; sign is replaced first so the entities added by later steps are not escaped
        /// twice. For example, "&lt;" becomes "&amp;lt;", whereas with &amp; last it would end up
        /// as "&amp;amp;lt;".
        /// </summary>
        private static string EscapeToastXml(string value)
        {
            return value
                .Replace("&", "&amp;")
                .Replace("<", "&lt;")
                .Replace(">", "&gt;")
                .Replace("\"", "&quot;")
                .Replace("'", "&apos;");
        }

        /// <summary>
        /// Starts PowerShell without waiting for it. -Sta is passed because Windows Forms runs on a
        /// single-threaded apartment. The script shows the balloon for 5000 ms, and a 6500 ms timer
        /// then hides and disposes the icon and ends the message loop. The finally block disposes
        /// both objects on any exit.
        /// </summary>
        private static void SendWindowsBalloonFallback(string title, string body)
        {
            var script = @"$ErrorActionPreference = 'Stop'
Add-Type -AssemblyName System.Windows.Forms
Add-Type -AssemblyName System.Drawing

$iconPath = $env:TRAYICON_ICON_PATH
$context = [System.Windows.Forms.ApplicationContext]::new()
$notify = [System.Windows.Forms.NotifyIcon]::new()
$timer = [System.Windows.Forms.Timer]::new()
try {
  if (-not [string]::IsNullOrWhiteSpace($iconPath) -and (Test-Path -LiteralPath $iconPath)) {
    $notify.Icon = [System.Drawing.Icon]::new((Resolve-Path -LiteralPath $iconPath).Path)
  } else {
    $notify.Icon = [System.Drawing.SystemIcons]::Information
  }

  $notify.BalloonTipTitle = $env:TRAYICON_TOAST_TITLE
  $notify.BalloonTipText = $env:TRAYICON_TOAST_BODY
  $notify.BalloonTipIcon = [System.Windows.Forms.ToolTipIcon]::Info
  $notify.Text = 'TrayIcon'
  $notify.Visible = $true
  $timer.Interval = 6500
  $timer.Add_Tick({
    $timer.Stop()
    $notify.Visible = $false
    $notify.Dispose()
    $context.ExitThread()
  })
  $timer.Start()
  $notify.ShowBalloonTip(5000)
  [System.Windows.Forms.Application]::Run($context)
} finally {
  if ($timer -ne $null) {
    $timer.Stop()
    $timer.Dispose()
  }
  if ($notify -ne $null) {
    $notify.Visible = $false
    $notify.Dispose()
  }
}";

            var encodedScript = Convert.ToBase64String(Encoding.Unicode.GetBytes(script));
            Process.Start(new ProcessStartInfo("powershell.exe")
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                ArgumentList = {
                    "-NoProfile",
                    "-Sta",
                    "-NonInteractive",
                    "-WindowStyle",
                    "Hidden",
                    "-ExecutionPolicy",
                    "Bypass",
                    "-EncodedCommand",
                    encodedScript
                },
                EnvironmentVariables =
                {
                    ["TRAYICON_TOAST_TITLE"] = title ?? "",
                    ["TRAYICON_TOAST_BODY"] = body ?? "",
                    ["TRAYICON_ICON_PATH"] = NotificationAssetPaths.Resolve(Constants.NotificationWindowsIconRelativePath)
                }
            });
        }

        /// <summary>
        /// The osascript path runs only when the native attempt returns false, which includes
        /// delivery not being confirmed within the polling window.
        /// </summary>
        private static void SendMacNotification(string title, string body)
        {
            if (TrySendMacNativeNotification(title, body))
            {
                return;
            }

            SendMacScriptNotification(title, body);
        }

        private static void SendMacScriptNotification(string title, string body)
        {
            // Title, body and bundle id arrive as argv items 1 to 3, so the text is never spliced
            // into the script source. If telling the app with that bundle id fails, the script
            // shows the notification itself.
            var script = $"on run argv\r\n  set notificationTitle to item 1 of argv\r\n  set notificationBody to item 2 of argv\r\n  set bundleId to item 3 of argv\r\n  try\r\n    tell application id bundleId to display notification notificationBody with title notificationTitle\r\n  on error\r\n    display notification notificationBody with title notificationTitle\r\n  end try\r\nend run";
            // Started without waiting, so any failure inside osascript is not seen here.
            Process.Start(new ProcessStartInfo("osascript")
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                ArgumentList = { "-e", script, title ?? "", body ?? "", Constants.NotificationAppId }
            });
        }
        /// <summary>
        /// Returns false on any missing class or object and on any exception, which sends the
        /// caller to the script fallback. The order matters: create the notification, set the
        /// delegate, take the baseline count, deliver, then wait.
        /// </summary>
        private static bool TrySendMacNativeNotification(string title, string body)
        {
            try
            {
                nint nsUserNotificationClass = MacNative.objc_getClass("NSUserNotification");
                nint nsUserNotificationCenterClass = MacNative.objc_getClass("NSUserNotificationCenter");
                if (nsUserNotificationClass == IntPtr.Zero || nsUserNotificationCenterClass == IntPtr.Zero)
                {
                    return false;
                }

                nint notificationAlloc = MacNative.SendIntPtr(nsUserNotificationClass, MacNative.sel_registerName("alloc"));
                nint notification = MacNative.SendIntPtr(notificationAlloc, MacNative.sel_registerName("init"));
                if (notification == IntPtr.Zero)
                {
                    return false;
                }

                nint titleValue = MacNative.CreateNSString(title ?? "");
                nint bodyValue = MacNative.CreateNSString(body ?? "");
                MacNative.SendVoid(notification, MacNative.sel_registerName("setTitle:"), titleValue);
                MacNative.SendVoid(notification, MacNative.sel_registerName("setInformativeText:"), bodyValue);

                nint center = MacNative.SendIntPtr(nsUserNotificationCenterClass, MacNative.sel_registerName("defaultUserNotificationCenter"));
                if (center == IntPtr.Zero)
                {
                    return false;
                }

                // The delegate is set before delivery, so the center can ask it whether to present
                // this notification.
                MacNative.EnsureNotificationDelegate(center);
                // The count is taken before deliverNotification:, so growth past it means
                // something new was delivered.
                nuint previousDeliveredCount = MacNative.DeliveredNotificationCount(center);
                MacNative.SendVoid(center, MacNative.sel_registerName("deliverNotification:"), notification);
                return MacNative.WaitForDeliveredNotification(center, notification, previousDeliveredCount);
            }
            catch
            {
                // Any exception, such as a DllNotFoundException when libobjc cannot be loaded,
                // becomes false.
                return false;
            }
        }
    }
}
