/*
 * Builds a fixture EPUB as a zip at the given path, in the order the format expects: mimetype, the
 * container file pointing at OEBPS/content.opf, the package document, then the nav, chapters,
 * stylesheet and image it lists. Text entries all go through Add, and the image is written as raw
 * bytes.
 */
using System.IO;
using System.IO.Compression;
using System.Text;

namespace TalveVio.Tests.Builders
{
    /// <summary>
    /// Writes a small EPUB 3 book with its chapters and nav document in a folder (Text/), as
    /// editors lay books out: two chapters, the second with an image and two scripts (the one in
    /// its head written as an empty element), a nav document with a header over two links, and two
    /// authors.
    /// </summary>
    internal static class EpubBuilder
    {
        public const string Chapter1 = "<?xml version=\"1.0\"?><html xmlns=\"http://www.w3.org/1999/xhtml\"><head><title>One</title></head><body><h1>One</h1><p>It begins.</p></body></html>";
        /// <summary>
        /// Its links start with ../ because the file sits in OEBPS/Text/, so they resolve against
        /// OEBPS/.
        /// </summary>
        public const string Chapter2 = "<?xml version=\"1.0\"?><html xmlns=\"http://www.w3.org/1999/xhtml\"><head><title>Two</title><script type=\"text/javascript\" src=\"../js/notes.js\"/></head><body><p id=\"s2\">It goes on.</p><img src=\"../images/pic.png\" alt=\"\"/><script>alert(1)</script></body></html>";

        public static string Write(string path)
        {
            using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
            // The EPUB container format requires mimetype as the first entry and stored
            // uncompressed, hence its place and NoCompression.
            Add(zip, "mimetype", "application/epub+zip", CompressionLevel.NoCompression);
            Add(zip, "META-INF/container.xml", "<?xml version=\"1.0\"?><container version=\"1.0\" xmlns=\"urn:oasis:names:tc:opendocument:xmlns:container\"><rootfiles><rootfile full-path=\"OEBPS/content.opf\" media-type=\"application/oebps-package+xml\"/></rootfiles></container>");
            // The spine orders only c1 and c2, so the nav document is in the manifest but not in
            // the reading order.
            Add(zip, "OEBPS/content.opf", "<?xml version=\"1.0\"?><package xmlns=\"http://www.idpf.org/2007/opf\" version=\"3.0\" unique-identifier=\"id\"><metadata xmlns:dc=\"http://purl.org/dc/elements/1.1/\"><dc:identifier id=\"id\">urn:uuid:1</dc:identifier><dc:title>The Test Book</dc:title><dc:creator>Ada Writer</dc:creator><dc:creator>Bo Helper</dc:creator><dc:language>en</dc:language></metadata>"
                + "<manifest><item id=\"nav\" href=\"Text/nav.xhtml\" media-type=\"application/xhtml+xml\" properties=\"nav\"/><item id=\"c1\" href=\"Text/ch1.xhtml\" media-type=\"application/xhtml+xml\"/><item id=\"c2\" href=\"Text/ch2.xhtml\" media-type=\"application/xhtml+xml\"/><item id=\"pic\" href=\"images/pic.png\" media-type=\"image/png\"/><item id=\"css\" href=\"style.css\" media-type=\"text/css\"/></manifest>"
                + "<spine><itemref idref=\"c1\"/><itemref idref=\"c2\"/></spine></package>");
            // Links resolve against Text/, so ch2.xhtml#s2 targets the paragraph with id s2 in
            // Chapter2; Part One is an unlinked span.
            Add(zip, "OEBPS/Text/nav.xhtml", "<?xml version=\"1.0\"?><html xmlns=\"http://www.w3.org/1999/xhtml\" xmlns:epub=\"http://www.idpf.org/2007/ops\"><head><title>Contents</title></head><body><nav epub:type=\"toc\"><ol><li><span>Part One</span><ol><li><a href=\"ch1.xhtml\">Chapter One</a></li><li><a href=\"ch2.xhtml#s2\">Chapter Two</a></li></ol></li></ol></nav></body></html>");
            Add(zip, "OEBPS/Text/ch1.xhtml", Chapter1);
            Add(zip, "OEBPS/Text/ch2.xhtml", Chapter2);
            Add(zip, "OEBPS/style.css", "/* body text */\np {\n  margin : 0 ;\n}\n");
            var image = zip.CreateEntry("OEBPS/images/pic.png");
            using (var stream = image.Open())
            {
                stream.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });
            }
            return path;
        }

        /// <summary>
        /// Disposing the writer closes the entry before the next CreateEntry, as a zip in Create
        /// mode allows one open entry; omitting the byte order mark keeps mimetype to its exact
        /// ASCII bytes.
        /// </summary>
        private static void Add(ZipArchive zip, string name, string text, CompressionLevel level = CompressionLevel.Optimal)
        {
            using var writer = new StreamWriter(zip.CreateEntry(name, level).Open(), new UTF8Encoding(false));
            writer.Write(text);
        }
    }
}
