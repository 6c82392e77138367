// Stand-in for the app's REST API and blob storage (not the real backend): an author of the
// catalogue, as the seed file gives it.
namespace BookServer
{
    public class Author
    {
        public string Id { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Biography { get; set; }

        public string FullName => FirstName + " " + LastName;
    }
}
