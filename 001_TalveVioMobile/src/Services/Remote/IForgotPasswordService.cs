/*
 * Declares one call that starts a password reset for an email and reports success.
 */
using System.Threading.Tasks;

namespace TalveVio.Mobile.Services.Remote
{
    public interface IForgotPasswordService
    {
        Task<bool> InitResetPasswordAsync(string email);
    }
}
