// Stand-in for the app's REST API and blob storage (not the real backend): an EPUB built from a
// catalogue e-book, with the section data the streaming calls send.
namespace BookServer
{
    public record EpubFile(byte[] Bytes, List<EpubSection> Sections, Dictionary<string, string> StyleSheets)
    {
        public int BookLength => Sections.Sum(x => x.Length);
    }
}
