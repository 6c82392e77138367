using TalveVio.Mobile.Models;

namespace TalveVio.Mobile.Services.Remote.Account
{
    internal static class LoginResponseStore
    {
        /// <summary>
        /// Keeps the tokens and name of a sign-in that gave an access token; a refused one changes
        /// nothing.
        /// </summary>
        public static void StoreLogin(this ISettingService settingService, LogInResponse loginResponse)
        {
            if (!string.IsNullOrWhiteSpace(loginResponse?.AccessToken))
            {
                settingService.AuthAccessToken = loginResponse.AccessToken;
                settingService.AuthRefreshToken = loginResponse.RefreshToken;
                settingService.CurrentUserFullName = loginResponse.FullName;
            }
        }
    }
}
