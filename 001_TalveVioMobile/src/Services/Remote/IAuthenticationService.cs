/*
 * Password sign-in and sign-out, checks of login state and token validity, and invalidation and
 * refresh of the access token.
 */
using System.Threading.Tasks;
using TalveVio.Mobile.Models;

namespace TalveVio.Mobile.Services.Remote
{
    public interface IAuthenticationService
    {
        bool CheckLoginStatus();

        void InvalidateAuthToken();

        bool IsAuthTokenValid();

        Task<LogInResponse> LoginAsync(string userName, string password);

        Task LogoutAsync();

        Task<RefreshTokenResponse> RefreshAuthTokenAsync();
    }
}
