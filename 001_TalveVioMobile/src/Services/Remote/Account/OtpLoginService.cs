using System.Threading.Tasks;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Utilities;

namespace TalveVio.Mobile.Services.Remote.Account
{
    /// <summary>
    /// Signs in with a phone number: the server texts a one-time code, and the confirmed code
    /// gives the tokens, which are stored as a password sign-in stores them.
    /// </summary>
    public class OtpLoginService : IOtpLoginService
    {
        private const string ConfirmLoginCodeApiUrl = "ws/otp/login/confirm";
        private const string RequestLoginCodeApiUrl = "ws/otp/login/request";

        private readonly ISettingService settingService;
        private readonly IWebRequestProvider webRequestProvider;

        public OtpLoginService(ISettingService settingService, IWebRequestProvider webRequestProvider)
        {
            this.settingService = settingService;
            this.webRequestProvider = webRequestProvider;
        }

        public async Task<LogInResponse> ConfirmLoginCodeAsync(string phoneNumber, string code)
        {
            var uri = UriHelper.CombineUri(settingService.IdentityEndPoint, ConfirmLoginCodeApiUrl);

            var loginResponse = await webRequestProvider.PostAsync<object, LogInResponse>(uri, new { phoneNumber, code }).ConfigureAwait(false);

            settingService.StoreLogin(loginResponse);
            return loginResponse;
        }

        public async Task<bool> RequestLoginCodeAsync(string phoneNumber)
        {
            var uri = UriHelper.CombineUri(settingService.IdentityEndPoint, RequestLoginCodeApiUrl);

            return await webRequestProvider.PostAsync<object, bool>(uri, new { phoneNumber }).ConfigureAwait(false);
        }
    }
}
