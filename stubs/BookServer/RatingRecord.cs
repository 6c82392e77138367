// Stand-in for the app's REST API and blob storage (not the real backend): one user's rating and
// review of one book.
namespace BookServer
{
    public class RatingRecord
    {
        public string UserId { get; set; }

        public string BookId { get; set; }

        public int Rating { get; set; }

        public string Review { get; set; }

        public DateTime CreatedDate { get; set; }
    }
}
