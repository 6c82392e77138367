/*
 * Declares sign-up calls: register a user from a full name, user name and password, and resend the
 * confirmation email.
 */
using System.Threading.Tasks;
using TalveVio.Mobile.Models;

namespace TalveVio.Mobile.Services.Remote
{
    public interface ISignUpService
    {
        Task<bool> ResendConfirmationEmail(string email);

        Task<SignUpResponse> SignUpUserAsync(string fullname, string userName, string password);
    }
}
