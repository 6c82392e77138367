// The stand-in for the phone's renderer and touch screen: what is set on the phone before the app
// starts - its data folder, and its endpoint settings pointed at a test server.
using System;
using System.IO;
using TalveVio.Mobile.Services;

namespace TalveVio.Device
{
    internal static class AppSettings
    {
        /// <summary>
        /// Keeps the app's data folder (LocalApplicationData, which follows XDG_DATA_HOME) in the
        /// folder; called before anything reads it.
        /// </summary>
        public static void UseDataFolder(string folder)
        {
            var fullPath = Path.GetFullPath(folder);
            Directory.CreateDirectory(fullPath);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", fullPath);
        }

        public static void PointEndpointsAt(string url)
        {
            var settings = new SettingService();
            settings.IdentityEndPoint = url;
            settings.BookStoreEndPoint = url;
            settings.BookShelfEndPoint = url;
            settings.CheckoutEndPoint = url;
        }
    }
}
