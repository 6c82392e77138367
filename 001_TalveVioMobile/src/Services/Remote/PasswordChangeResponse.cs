/*
 * Result of a password change: a success flag and server error text.
 */
namespace TalveVio.Mobile.Services.Remote
{
    public class PasswordChangeResponse
    {
        public string Error { get; set; }

        public bool Succeeded { get; set; }
    }
}
