using System.Runtime.Versioning;
using Microsoft.Win32;

namespace TrayIcon.Util
{
    /// <summary>
    /// Registers Constants.NotificationAppId as the app user model id of this unpackaged program, so
    /// that ToastNotificationManager.CreateToastNotifier(appId) shows its toasts under that name.
    /// </summary>
    public static class WindowsToastRegistration
    {
        public static string? RegisteredLogoPath { get; private set; }

        [SupportedOSPlatform("windows")]
        public static void Register()
        {
            RegisteredLogoPath = NotificationAssetPaths.Resolve(Constants.NotificationIconRelativePath);

            using var key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\AppUserModelId\" + Constants.NotificationAppId);
            key.SetValue("DisplayName", "Club Notification Center");
            if (!string.IsNullOrWhiteSpace(RegisteredLogoPath))
            {
                key.SetValue("IconUri", RegisteredLogoPath);
            }
        }
    }
}
