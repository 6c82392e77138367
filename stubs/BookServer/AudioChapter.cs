// Stand-in for the app's REST API and blob storage (not the real backend): one chapter of an
// audiobook in the seed file, with its length.
namespace BookServer
{
    public class AudioChapter
    {
        public string Title { get; set; }

        public int Seconds { get; set; }
    }
}
