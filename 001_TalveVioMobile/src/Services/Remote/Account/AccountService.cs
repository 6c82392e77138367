/*
 * Drives a two-step account deletion against the identity endpoint. The request call names the
 * account, and the confirm call sends the same name with the code the user received. Both calls
 * post to fixed relative paths built onto IdentityEndPoint and return the server's boolean answer.
 */
using System.Threading.Tasks;
using TalveVio.Mobile.Utilities;

namespace TalveVio.Mobile.Services.Remote.Account
{
    /// <summary>
    /// Deletes an account, named by its email or phone number, once the user confirms it with the
    /// code the server sends there.
    /// </summary>
    public class AccountService : IAccountService
    {
        private const string ConfirmDeletionApiUrl = "ws/user/delete/confirm";
        private const string RequestDeletionApiUrl = "ws/user/delete/request";

        private readonly ISettingService settingService;
        private readonly IWebRequestProvider webRequestProvider;

        public AccountService(ISettingService settingService, IWebRequestProvider webRequestProvider)
        {
            this.settingService = settingService;
            this.webRequestProvider = webRequestProvider;
        }

        public async Task<bool> ConfirmAccountDeletionAsync(string userName, string code)
        {
            var uri = UriHelper.CombineUri(settingService.IdentityEndPoint, ConfirmDeletionApiUrl);

            // The anonymous object gives the body two properties, userName and code.
            return await webRequestProvider.PostAsync<object, bool>(uri, new { userName, code }).ConfigureAwait(false);
        }

        public async Task<bool> RequestAccountDeletionAsync(string userName)
        {
            var uri = UriHelper.CombineUri(settingService.IdentityEndPoint, RequestDeletionApiUrl);

            // Here the body is the bare user name rather than an object.
            return await webRequestProvider.PostAsync<string, bool>(uri, userName).ConfigureAwait(false);
        }
    }
}
