// Stand-in for the app's REST API and blob storage (not the real backend): builds an EPUB 3 file
// from a catalogue e-book's text: mimetype (stored, first), META-INF/container.xml, content.opf,
// nav.xhtml, style.css and one flat file per section (ch1.xhtml, ch2.xhtml ...), no sub-folders.
// Section lengths and body HTML come from the app's own HtmlHelper, as its loader computes them:
// length = StripHtmlTags(xhtml).Length, start = sum of the earlier lengths.
using System.IO.Compression;
using System.Net;
using System.Text;
using TalveVio.Mobile.Utilities;

namespace BookServer
{
    public static class EpubWriter
    {
        private const string StyleSheet = "body {\n  font-family: serif;\n  line-height: 1.5;\n}\nh1 {\n  text-align: center;\n}\n";

        public static EpubFile Build(Book book, IEnumerable<string> authorNames)
        {
            var sections = new List<EpubSection>();
            var start = 0;
            for (int i = 0; i < book.Sections.Count; i++)
            {
                var xhtml = SectionXhtml(book.Sections[i], i + 1);
                var content = HtmlHelper.StripHtmlTags(xhtml);
                var html = HtmlHelper.GetHtmlBodyContent(HtmlHelper.ReplaceImages(content, new Dictionary<string, string>()));
                sections.Add(new EpubSection($"ch{i + 1}.xhtml", book.Sections[i].Title, xhtml, start, content.Length, html));
                start += content.Length;
            }

            using var memory = new MemoryStream();
            using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
            {
                Add(zip, "mimetype", "application/epub+zip", CompressionLevel.NoCompression);
                Add(zip, "META-INF/container.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<container version=\"1.0\" xmlns=\"urn:oasis:names:tc:opendocument:xmlns:container\">\n"
                    + "<rootfiles><rootfile full-path=\"content.opf\" media-type=\"application/oebps-package+xml\"/></rootfiles>\n</container>\n");
                Add(zip, "content.opf", Package(book, authorNames, sections));
                Add(zip, "nav.xhtml", Navigation(sections));
                Add(zip, "style.css", StyleSheet);
                sections.ForEach(x => Add(zip, x.FilePath, x.Xhtml));
            }
            return new EpubFile(memory.ToArray(), sections, new Dictionary<string, string> { ["style.css"] = HtmlHelper.MinifyCss(StyleSheet) });
        }

        private static string SectionXhtml(BookSection section, int number)
        {
            var text = new StringBuilder();
            text.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\n<head>\n");
            text.Append($"<title>{Escape(section.Title)}</title>\n<link rel=\"stylesheet\" type=\"text/css\" href=\"style.css\"/>\n</head>\n<body>\n");
            text.Append($"<h1 id=\"s{number}\">{Escape(section.Title)}</h1>\n");
            section.Paragraphs.ForEach(x => text.Append($"<p>{Escape(x)}</p>\n"));
            return text.Append("</body>\n</html>\n").ToString();
        }

        private static string Package(Book book, IEnumerable<string> authorNames, List<EpubSection> sections)
        {
            var text = new StringBuilder();
            text.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<package xmlns=\"http://www.idpf.org/2007/opf\" version=\"3.0\" unique-identifier=\"bookid\">\n");
            text.Append("<metadata xmlns:dc=\"http://purl.org/dc/elements/1.1/\">\n");
            text.Append($"<dc:identifier id=\"bookid\">urn:uuid:{book.Id}</dc:identifier>\n<dc:title>{Escape(book.Title)}</dc:title>\n");
            foreach (var name in authorNames)
            {
                text.Append($"<dc:creator>{Escape(name)}</dc:creator>\n");
            }
            text.Append($"<dc:language>{(book.Language == "Amharic" ? "am" : "en")}</dc:language>\n");
            text.Append($"<meta property=\"dcterms:modified\">{book.CreatedDate:yyyy-MM-ddTHH:mm:ssZ}</meta>\n</metadata>\n<manifest>\n");
            text.Append("<item id=\"nav\" href=\"nav.xhtml\" media-type=\"application/xhtml+xml\" properties=\"nav\"/>\n<item id=\"css\" href=\"style.css\" media-type=\"text/css\"/>\n");
            sections.ForEach(x => text.Append($"<item id=\"{Path.GetFileNameWithoutExtension(x.FilePath)}\" href=\"{x.FilePath}\" media-type=\"application/xhtml+xml\"/>\n"));
            text.Append("</manifest>\n<spine>\n");
            sections.ForEach(x => text.Append($"<itemref idref=\"{Path.GetFileNameWithoutExtension(x.FilePath)}\"/>\n"));
            return text.Append("</spine>\n</package>\n").ToString();
        }

        private static string Navigation(List<EpubSection> sections)
        {
            var text = new StringBuilder();
            text.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<html xmlns=\"http://www.w3.org/1999/xhtml\" xmlns:epub=\"http://www.idpf.org/2007/ops\">\n");
            text.Append("<head><title>Contents</title></head>\n<body>\n<nav epub:type=\"toc\" id=\"toc\">\n<ol>\n");
            sections.ForEach(x => text.Append($"<li><a href=\"{x.FilePath}\">{Escape(x.Title)}</a></li>\n"));
            return text.Append("</ol>\n</nav>\n</body>\n</html>\n").ToString();
        }

        private static string Escape(string text) => WebUtility.HtmlEncode(text);

        private static void Add(ZipArchive zip, string name, string text, CompressionLevel level = CompressionLevel.Optimal)
        {
            using var writer = new StreamWriter(zip.CreateEntry(name, level).Open(), new UTF8Encoding(false));
            writer.Write(text);
        }
    }
}
