/*
 * Password reset result with flags for success, lockout and not-allowed states, plus a token
 * string.
 */
namespace TalveVio.Mobile.Services.Remote
{
    public class PasswordResetResponse
    {
        public bool IsLockedOut { get; set; }

        public bool IsNotAllowed { get; set; }

        public bool Succeeded { get; set; }

        public string Token { get; set; }
    }
}
