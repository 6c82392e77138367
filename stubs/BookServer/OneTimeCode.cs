// Stand-in for the app's REST API and blob storage (not the real backend): a code sent to a phone
// or mailbox, with what it was asked for.
namespace BookServer
{
    public class OneTimeCode
    {
        public string Code { get; set; }

        public DateTime Expires { get; set; }

        public int FailedTries { get; set; }

        /// <summary>
        /// The new account a sign-up code is for.
        /// </summary>
        public UserProfileBody PendingProfile { get; set; }
    }
}
