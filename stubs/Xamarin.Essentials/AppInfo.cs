// Stand-in for Xamarin.Essentials.AppInfo (not the real package): the app's version and package
// name are those of the process's entry assembly (the device or test host), as VersionTracking's.
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string PackageName => Assembly.GetEntryAssembly()?.GetName().Name ?? string.Empty;

        public static string VersionString => Assembly.GetEntryAssembly()?.GetName().Version?.ToString(3) ?? "1.0";
    }
}
