/*
 * Two-step account deletion: request it, then confirm it with a code.
 */
using System.Threading.Tasks;

namespace TalveVio.Mobile.Services.Remote.Account
{
    public interface IAccountService
    {
        Task<bool> RequestAccountDeletionAsync(string userName);

        Task<bool> ConfirmAccountDeletionAsync(string userName, string code);
    }
}
