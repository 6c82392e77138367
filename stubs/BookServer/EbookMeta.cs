// Stand-in for the app's REST API and blob storage (not the real backend): the metadata of a
// streamed e-book (EPubBookMetadata) or sample, with the section lengths the app's loader would
// compute from the same EPUB.
namespace BookServer
{
    public static class EbookMeta
    {
        public static EbookMetaReply Build(Book book, List<string> authorNames, EpubFile file, List<EpubSection> sections)
        {
            var navigation = sections.Select(x => new NavigationReply(x.Title, x.FilePath, null, true, new List<NavigationReply>())).ToList();
            return new EbookMetaReply(
                book.Title,
                string.Join(", ", authorNames),
                authorNames,
                null,
                true,
                sections.Sum(x => x.Length),
                sections.Select(x => new SectionMetaReply(x.StartLength, x.FilePath, x.Length)).ToList(),
                navigation,
                file.StyleSheets,
                new Dictionary<string, string>());
        }
    }
}
