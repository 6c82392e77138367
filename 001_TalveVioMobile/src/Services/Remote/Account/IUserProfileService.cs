/*
 * Fetches the signed-in user's profile and posts changes to it, reporting success as a boolean.
 */
using System.Threading.Tasks;
using TalveVio.Mobile.Models;

namespace TalveVio.Mobile.Services.Remote.Account
{
    public interface IUserProfileService
    {
        Task<UserProfile> GetUserProfileAsync();

        Task<bool> UpdateUserProfileAsync(UserProfile profile);
    }
}
