using System;
using System.IO;

namespace TrayIcon.Util
{
    public static class NotificationAssetPaths
    {
        /// <summary>
        /// Full path of an asset copied beside the program, or "" when the file is not there.
        /// </summary>
        public static string Resolve(string relativePath)
        {
            var path = Path.Combine(AppContext.BaseDirectory, relativePath);
            return File.Exists(path) ? path : "";
        }
    }
}
