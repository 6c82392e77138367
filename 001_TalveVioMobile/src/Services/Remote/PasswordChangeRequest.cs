/*
 * Body posted by ChangePasswordService, carrying the current and the new password.
 */
namespace TalveVio.Mobile.Services.Remote
{
    public class PasswordChangeRequest
    {
        public string NewPassword { get; set; }

        public string OldPassword { get; set; }
    }
}
