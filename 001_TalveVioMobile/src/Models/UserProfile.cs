/*
 * Profile fields of the signed-in user, read from and posted to the profile endpoint, and sent
 * whole when requesting a signup code.
 */
namespace TalveVio.Mobile.Models
{
    /// <summary>
    /// The signed-in user's profile settings.
    /// </summary>
    public class UserProfile
    {
        public string FullName { get; set; }

        public string Email { get; set; }

        public string PhoneNumber { get; set; }

        public string Country { get; set; }

        public string Currency { get; set; }

        public string Language { get; set; }

        public bool CanModifyCurrency { get; set; }
    }
}
