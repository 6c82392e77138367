/*
 * Declares one asynchronous call that changes a password, given a token and a request object.
 */
using System.Threading.Tasks;

namespace TalveVio.Mobile.Services.Remote
{
    internal interface IChangePasswordService
    {
        Task<PasswordChangeResponse> ChangePasswordAsync(string token, PasswordChangeRequest passwordChangeRequest);
    }
}
