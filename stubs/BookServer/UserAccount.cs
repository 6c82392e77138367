// Stand-in for the app's REST API and blob storage (not the real backend): a user account with
// its hashed password, shelf, purchases and reading progress.
namespace BookServer
{
    public class UserAccount
    {
        public string Id { get; } = Guid.NewGuid().ToString();

        public string Email { get; set; }

        public string PhoneNumber { get; set; }

        public string FullName { get; set; }

        /// <summary>
        /// Null for an account made with a phone number, which signs in with codes only.
        /// </summary>
        public string PasswordHash { get; set; }

        public string Country { get; set; }

        public string Currency { get; set; } = "USD";

        public string Language { get; set; } = "English";

        /// <summary>
        /// The author this account writes as, or null for a reader.
        /// </summary>
        public string AuthorId { get; set; }

        public int FailedSignIns { get; set; }

        public DateTime LockedUntil { get; set; }

        /// <summary>
        /// The books on the shelf, with the time each was added.
        /// </summary>
        public Dictionary<string, DateTime> Shelf { get; } = new Dictionary<string, DateTime>();

        public HashSet<string> Purchases { get; } = new HashSet<string>();

        public Dictionary<string, ReadingProgressBody> Progress { get; } = new Dictionary<string, ReadingProgressBody>();

        /// <summary>
        /// Prices follow the currency, so it is fixed once the user has bought a book.
        /// </summary>
        public bool CanModifyCurrency => Purchases.Count == 0;
    }
}
