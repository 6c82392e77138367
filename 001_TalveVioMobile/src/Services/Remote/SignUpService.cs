/*
 * Registers a new account and resends the confirmation code email through the identity endpoint.
 * Both methods reject a blank email with ArgumentException before any request is sent.
 * Registration posts a private SignUpInfo body and converts the server's string reply to a
 * SignUpResponse value by name.
 */
using System;
using System.Threading.Tasks;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Utilities;

namespace TalveVio.Mobile.Services.Remote
{
    public class SignUpService : ISignUpService
    {
        private const string SignUpApiUrl = "ws/newuser/register";
        private const string ResendConfirmationUri = "ws/newuser/generate-code";

        private readonly ISettingService _settingService;
        private readonly IWebRequestProvider _webRequesProvider;

        public SignUpService(ISettingService settingService, IWebRequestProvider webRequestProvider)
        {
            _settingService = settingService;
            _webRequesProvider = webRequestProvider;
        }

        public async Task<bool> ResendConfirmationEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                throw new ArgumentException("email");
            }
            var uri = UriHelper.CombineUri(_settingService.IdentityEndPoint, ResendConfirmationUri);

            return await _webRequesProvider.PostAsync<string, bool>(uri, email).ConfigureAwait(false);
        }

        public async Task<SignUpResponse> SignUpUserAsync(string fullname, string userName, string password)
        {
            // The full name is not checked, so a null or blank name is sent as given.
            if (string.IsNullOrWhiteSpace(userName) || string.IsNullOrWhiteSpace(password))
            {
                throw new ArgumentException("userName");
            }

            var uri = UriHelper.CombineUri(_settingService.IdentityEndPoint, SignUpApiUrl);
            var signupInfo = new SignUpInfo()
            {
                FullName = fullname,
                Email = userName,
                Password = password,
            };
            var result = await _webRequesProvider.PostAsync<SignUpInfo, string>(uri, signupInfo).ConfigureAwait(false);

            // Enum.Parse matches the reply case-sensitively against SignUpResponse member names
            // and also accepts numeric strings. An unknown name throws ArgumentException and a
            // null reply throws ArgumentNullException.
            return (SignUpResponse)Enum.Parse(typeof(SignUpResponse), result);
        }

        /// <summary>
        /// Registration body with the email, full name and password, posted to the register path.
        /// </summary>
        private class SignUpInfo
        {
            public string Email { get; set; }

            public string FullName { get; set; }

            public string Password { get; set; }
        }
    }
}
