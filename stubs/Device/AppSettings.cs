// The stand-in for the phone's renderer and touch screen: what is set on the phone before the app
// starts - its data folder, and its endpoint settings pointed at a test server.
using System;
using System.IO;
using Xamarin.Essentials;

namespace TalveVio.Device
{
    internal static class AppSettings
    {
        // The keys the app's SettingService reads its endpoints from.
        private static readonly string[] endpointKeys =
        {
            "identity_endPoint",
            "bookstore_endpoint",
            "bookshelf_endpoint",
            "checkout_endpoint"
        };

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
            foreach (var key in endpointKeys)
            {
                Preferences.Set(key, url);
            }
        }
    }
}
