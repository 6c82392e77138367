// Stand-in for Xamarin.Essentials.VersionTracking (not the real package): the versions the app
// has run as are kept in versiontracking.json beside the preferences (a store of its own, as the
// real one keeps them apart from the app's preferences, so Preferences.Clear keeps them). The
// current version is the version of the process's entry assembly (the device or test host).
using System;
using System.Linq;
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        private const string VersionsKey = "VersionTracking.Versions";
        private const char Separator = '|';

        private static readonly object gate = new object();
        private static readonly SettingsFile file = new SettingsFile("versiontracking.json");
        private static bool? isFirstLaunchForCurrentVersion;

        public static bool IsFirstLaunchForCurrentVersion
        {
            get
            {
                Track();
                return isFirstLaunchForCurrentVersion.Value;
            }
        }

        public static void Track()
        {
            lock (gate)
            {
                if (isFirstLaunchForCurrentVersion.HasValue)
                {
                    return;
                }
                var current = CurrentVersion();
                var versions = (file.Get(VersionsKey) ?? string.Empty).Split(new[] { Separator }, StringSplitOptions.RemoveEmptyEntries).ToList();
                isFirstLaunchForCurrentVersion = !versions.Contains(current);
                if (isFirstLaunchForCurrentVersion.Value)
                {
                    versions.Add(current);
                    file.Set(VersionsKey, string.Join(Separator.ToString(), versions));
                }
            }
        }

        private static string CurrentVersion()
        {
            var version = Assembly.GetEntryAssembly()?.GetName().Version;
            return version == null ? "1.0" : version.ToString(3);
        }
    }
}
