/*
 * Starts a password reset by posting the email address as the request body to the identity
 * endpoint's init-reset path, and returns the server's boolean result. The input is not checked
 * here, and exceptions from the web request provider reach the caller.
 */
using System.Threading.Tasks;
using TalveVio.Mobile.Utilities;

namespace TalveVio.Mobile.Services.Remote
{
    public class ForgotPasswordService : IForgotPasswordService
    {
        private const string PasswordResetInitUrl = "ws/user/init-reset";

        private readonly ISettingService _settingService;
        private readonly IWebRequestProvider _webRequestProvider;

        public ForgotPasswordService(ISettingService settingService, IWebRequestProvider webRequestProvider)
        {
            _settingService = settingService;
            _webRequestProvider = webRequestProvider;
        }

        public async Task<bool> InitResetPasswordAsync(string email)
        {
            var uri = UriHelper.CombineUri(_settingService.IdentityEndPoint, PasswordResetInitUrl);

            return await _webRequestProvider
                .PostAsync<string, bool>(uri, email)
                .ConfigureAwait(false);
        }
    }
}
