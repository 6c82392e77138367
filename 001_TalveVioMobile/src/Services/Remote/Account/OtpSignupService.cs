/*
 * Signs a new user up with two posts to the identity endpoint. First the full profile is sent to
 * request a code; then the phone number and the code are confirmed. The confirm step stores the
 * returned login through the setting service before handing it back, so the login is already saved
 * when the call returns. RequestSignupCodeAsync only relays the server's boolean answer.
 */
using System.Threading.Tasks;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Utilities;

namespace TalveVio.Mobile.Services.Remote.Account
{
    /// <summary>
    /// Registers with a phone number: the server texts a one-time code to the new user, and the
    /// confirmed code creates the account and signs it in.
    /// </summary>
    public class OtpSignupService : IOtpSignupService
    {
        private const string ConfirmSignupCodeApiUrl = "ws/otp/signup/confirm";
        private const string RequestSignupCodeApiUrl = "ws/otp/signup/request";

        private readonly ISettingService settingService;
        private readonly IWebRequestProvider webRequestProvider;

        public OtpSignupService(ISettingService settingService, IWebRequestProvider webRequestProvider)
        {
            this.settingService = settingService;
            this.webRequestProvider = webRequestProvider;
        }

        public async Task<LogInResponse> ConfirmSignupCodeAsync(string phoneNumber, string code)
        {
            var uri = UriHelper.CombineUri(settingService.IdentityEndPoint, ConfirmSignupCodeApiUrl);

            var loginResponse = await webRequestProvider.PostAsync<object, LogInResponse>(uri, new { phoneNumber, code }).ConfigureAwait(false);

            // This runs before the return, so callers already find the login stored. Whatever the
            // server returned is stored and passed on as is.
            settingService.StoreLogin(loginResponse);
            return loginResponse;
        }

        public async Task<bool> RequestSignupCodeAsync(UserProfile newUser)
        {
            var uri = UriHelper.CombineUri(settingService.IdentityEndPoint, RequestSignupCodeApiUrl);

            return await webRequestProvider.PostAsync<UserProfile, bool>(uri, newUser).ConfigureAwait(false);
        }
    }
}
