// Stand-in for the app's REST API and blob storage (not the real backend): a rating of the seed
// file, given by the user with that email.
namespace BookServer
{
    public class SeedRating
    {
        public string Email { get; set; }

        public string BookId { get; set; }

        public int Rating { get; set; }

        public string Review { get; set; }

        public DateTime CreatedDate { get; set; }
    }
}
