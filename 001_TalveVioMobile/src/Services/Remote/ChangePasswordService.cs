/*
 * Posts the old and new password to the identity endpoint's user update path and returns the
 * server's success flag and error text.
 */
using System.Threading.Tasks;
using TalveVio.Mobile.Utilities;

namespace TalveVio.Mobile.Services.Remote
{
    internal class ChangePasswordService : IChangePasswordService
    {
        private const string ChangePasswordApiUrl = "ws/user/update";

        private readonly ISettingService settingService;
        private readonly IWebRequestProvider webRequesProvider;

        public ChangePasswordService(ISettingService settingService, IWebRequestProvider webRequestProvider)
        {
            this.settingService = settingService;
            this.webRequesProvider = webRequestProvider;
        }

        public async Task<PasswordChangeResponse> ChangePasswordAsync(string token, PasswordChangeRequest passwordChangeRequest)
        {
            var uri = UriHelper.CombineUri(settingService.IdentityEndPoint, ChangePasswordApiUrl);

            // Nothing is caught here, so request failures reach the caller as exceptions from the
            // web request provider.
            return await webRequesProvider.PostAsync<PasswordChangeRequest, PasswordChangeResponse>(
                    uri, passwordChangeRequest).ConfigureAwait(false);
        }
    }
}
