// Stand-in for the app's REST API and blob storage (not the real backend): a user account of the
// seed file, with its password in clear text (hashed when the server loads it).
namespace BookServer
{
    public class SeedUser
    {
        public string Email { get; set; }

        public string Password { get; set; }

        public string FullName { get; set; }

        public string PhoneNumber { get; set; }

        public string Country { get; set; }

        public string Currency { get; set; }

        public string Language { get; set; }

        public string AuthorId { get; set; }

        public List<string> Shelf { get; set; } = new List<string>();

        public List<string> Purchases { get; set; } = new List<string>();
    }
}
