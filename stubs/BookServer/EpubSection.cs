// Stand-in for the app's REST API and blob storage (not the real backend): one section file of a
// built EPUB, measured as the app's EPUB loader measures it.
namespace BookServer
{
    public record EpubSection(string FilePath, string Title, string Xhtml, int StartLength, int Length, string HtmlContent);
}
