/*
 * Phone signup in two steps: send the new profile to request a code, then confirm the code.
 */
using System.Threading.Tasks;
using TalveVio.Mobile.Models;

namespace TalveVio.Mobile.Services.Remote.Account
{
    public interface IOtpSignupService
    {
        Task<bool> RequestSignupCodeAsync(UserProfile newUser);

        Task<LogInResponse> ConfirmSignupCodeAsync(string phoneNumber, string code);
    }
}
