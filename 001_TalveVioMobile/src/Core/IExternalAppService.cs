/*
 * Checks whether another app is installed and launches it by URI with one or several extra values.
 * It can optionally send the user to the app store when the app is missing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalveVio.Mobile.Core
{
    public interface IExternalAppService
    {
        bool IsAppInstalled(string packageName);

        Task<bool> LaunchApp(string launchUri, string extra, bool redirectToAppStoreIfMissing = true);

        Task<bool> LaunchApp(string launchUri, Dictionary<string, string> extras, bool redirectToAppStoreIfMissing = true);

        string TargetUiReference();
    }
}
