/*
 * Email and password body posted by AuthenticationService.LoginAsync.
 */
namespace TalveVio.Mobile.Services.Remote
{
    internal class LoginRequest
    {
        public string Email { get; set; }

        public string Password { get; set; }
    }
}
