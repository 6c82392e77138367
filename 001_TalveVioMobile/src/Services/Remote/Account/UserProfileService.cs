/*
 * Reads and saves the user profile through one endpoint, built from IdentityEndPoint and a fixed
 * path. A GET returns the profile, and a POST of the whole profile returns whether the update
 * succeeded. No state is kept between calls beyond the injected services.
 */
using System.Threading.Tasks;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Utilities;

namespace TalveVio.Mobile.Services.Remote.Account
{
    /// <summary>
    /// Reads and changes the signed-in user's name, country, currency and language.
    /// </summary>
    public class UserProfileService : IUserProfileService
    {
        private const string UserProfileApiUrl = "ws/user/profile";

        private readonly ISettingService settingService;
        private readonly IWebRequestProvider webRequestProvider;

        public UserProfileService(ISettingService settingService, IWebRequestProvider webRequestProvider)
        {
            this.settingService = settingService;
            this.webRequestProvider = webRequestProvider;
        }

        public async Task<UserProfile> GetUserProfileAsync()
        {
            var uri = UriHelper.CombineUri(settingService.IdentityEndPoint, UserProfileApiUrl);

            return await webRequestProvider.GetAsync<UserProfile>(uri).ConfigureAwait(false);
        }

        public async Task<bool> UpdateUserProfileAsync(UserProfile profile)
        {
            var uri = UriHelper.CombineUri(settingService.IdentityEndPoint, UserProfileApiUrl);

            // Same URI as the read; only the HTTP method differs.
            return await webRequestProvider.PostAsync<UserProfile, bool>(uri, profile).ConfigureAwait(false);
        }
    }
}
