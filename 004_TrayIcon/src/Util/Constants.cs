using System;

namespace TrayIcon.Util
{
    /// <summary>
    /// The service addresses are read from the environment on each construction, so a run can point
    /// them at another server (TRAYICON_APIURL, TRAYICON_APIURLSOPHIA); the rest are fixed values.
    /// </summary>
    public class Constants
    {
        public string APIURL { get; } = FromEnvironment("TRAYICON_APIURL", "https://api.dortalix.example/");

        public string APIURLSOPHIA { get; } = FromEnvironment("TRAYICON_APIURLSOPHIA", "https://sophiaoffice.dortalix.example/api/");

        public const string Authorization = "YOUR_API_TOKEN";

        public const string AuthorizationSydeza = "YOUR_SOPHIAOFFICE_API_TOKEN";

        public const string PasswordEncrypt = "TrayIcon.ClubNotificationCenter";

        public const string NotificationAppId = "com.dortalix.trayicon";

        public const string NotificationIconRelativePath = "Assets/Logos/192x192.png";

        public const string NotificationWindowsIconRelativePath = "Assets/Icons/notification.ico";

        private static string FromEnvironment(string name, string fallback)
        {
            var value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrWhiteSpace(value) ? fallback : value;
        }
    }
}
