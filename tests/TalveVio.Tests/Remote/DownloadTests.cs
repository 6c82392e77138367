using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace TalveVio.Tests.Remote
{
    /// <summary>
    /// Book files fetched through the file storage link and the download manager, then opened by
    /// the app's loaders, agree with what the server streams.
    /// </summary>
    [Collection(ServerCollection.Name)]
    public class DownloadTests
    {
        private readonly AppServices app = new AppServices();

        [Fact]
        public async Task DownloadedEbookOpensAsTheStreamedOne()
        {
            await app.ApplyAppConfigAsync();
            await app.NewSignedInUserAsync();
            await app.BookShelf.AddFreeBookToShelfAsync(Seed.CoffeeStories);
            var item = await app.BookShelf.GetBookDetailByIdAsync(Seed.CoffeeStories);

            var path = await app.DownloadAsync(item);
            var book = app.EpubLoader.LoadEBookFromFile(path);
            var meta = await app.EbookStream.GetEbookMetadataAsync(item.Id, item.BookFileUri);
            var section = await app.EbookStream.GetEbookSectionAsync(item.Id, item.BookFileUri, "ch2.xhtml");

            Assert.Equal(item.BookFileSize, new FileInfo(path).Length);
            Assert.Equal(meta.Title, book.Title);
            Assert.Equal(meta.Authors, book.Authors);
            Assert.Equal(new[] { "ch1.xhtml", "ch2.xhtml", "ch3.xhtml" }, meta.SectionDetails.Select(x => x.FilePath));
            Assert.Equal(book.Sections.Select(x => (x.ContentId, x.CharacterCountStart, x.CharacterCountLength)),
                meta.SectionDetails.Select(x => (x.FilePath, x.CharacterCountStart, x.Length)));
            Assert.Equal(book.BookCharacterCount, meta.TotalCharacterCount);
            Assert.Equal(book.NavigationItems.Select(x => (x.Title, x.FilePath)), meta.NavigationItems.Select(x => (x.Title, x.FilePath)));
            Assert.Equal(book.StyleSheets, meta.StyleSheets);
            Assert.Equal(("ch2.xhtml", book.ContentElements[1].HtmlContent), (section.FilePath, section.HtmlContent));
            Assert.StartsWith("<h1 id=\"s2\">Tona</h1>", section.HtmlContent);
        }

        [Fact]
        public async Task DownloadedAudiobookHasTheShelfsChapters()
        {
            await app.ApplyAppConfigAsync();
            await app.NewSignedInUserAsync();
            await app.BookShelf.AddFreeBookToShelfAsync(Seed.BedtimeTales);
            var item = (await app.BookShelf.GetBookShelfAsync()).Single();

            var path = await app.DownloadAsync(item);
            var fromFile = (await app.AudioBookLoader.GetAudioBookChaptersFromFileAsync(path)).ToList();
            var fromShelf = app.AudioBookLoader.GetAudioBookChaptersFromJSONString(item.ContentMetaJson).ToList();

            Assert.EndsWith(".m4b", path);
            Assert.Equal(new[] { "The Sleepy Lion", "Moon Over the Lake", "Goodnight, Gazelle" }, fromFile.Select(x => x.Title));
            Assert.Equal(fromShelf.Select(x => (x.Title, x.StartTime, x.EndTime)), fromFile.Select(x => (x.Title, x.StartTime, x.EndTime)));
            Assert.Equal(180, fromFile.Last().EndTime.TotalSeconds);
            Assert.StartsWith(app.Settings.BookShelfEndPoint + "files/", item.HlsStreamingUri);
        }
    }
}
