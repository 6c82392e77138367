using TalveVio.Mobile.Services.Remote.Setting;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace TalveVio.Mobile.ViewModels
{
    /// <summary>
    /// Whether the app config's "LatestAppVersion" is newer than the installed app, and the store
    /// page to update it from.
    /// </summary>
    public static class AppUpdate
    {
        public static Uri StorePage => new Uri("market://details?id=" + AppInfo.PackageName);

        public static async Task<bool> IsUpdateAvailableAsync(IAppConfig appConfig)
        {
            var config = await appConfig.GetConfigAsync(true);
            var latest = config?.Find(x => x.Key == "LatestAppVersion").Value;
            return latest != null && Version.Parse(latest) > Version.Parse(AppInfo.VersionString);
        }
    }
}
