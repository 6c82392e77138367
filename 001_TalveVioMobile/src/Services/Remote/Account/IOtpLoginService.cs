/*
 * Phone sign-in in two steps: request a code, then confirm it to get a login response.
 */
using System.Threading.Tasks;
using TalveVio.Mobile.Models;

namespace TalveVio.Mobile.Services.Remote.Account
{
    public interface IOtpLoginService
    {
        Task<bool> RequestLoginCodeAsync(string phoneNumber);

        Task<LogInResponse> ConfirmLoginCodeAsync(string phoneNumber, string code);
    }
}
