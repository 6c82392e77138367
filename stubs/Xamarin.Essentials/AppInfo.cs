// Stand-in for Xamarin.Essentials.AppInfo (not the real package): the package name is the one in
// the Android part's manifest, which the Android half's Platform.Init reads; the version is that
// of the process's entry assembly (the device or test host), as VersionTracking's.
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string PackageName { get; internal set; } = string.Empty;

        public static string VersionString => Assembly.GetEntryAssembly()?.GetName().Version?.ToString(3) ?? "1.0";
    }
}
