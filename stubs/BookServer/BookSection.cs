// Stand-in for the app's REST API and blob storage (not the real backend): one section of an
// e-book's text in the seed file; it becomes one XHTML file of the EPUB.
namespace BookServer
{
    public class BookSection
    {
        public string Title { get; set; }

        public List<string> Paragraphs { get; set; } = new List<string>();
    }
}
