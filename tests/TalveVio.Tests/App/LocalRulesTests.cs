/*
 * Checks the device-side services resolved from the app's container against inputs with known
 * content. EpubBuilder and Mp4Builder write these files into TestEnvironment.DataFolder, each
 * under a new GUID name so tests do not share a file. The shelf test saves a book under a fresh
 * GUID id, so books that other tests left in the same database do not change its results.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Services;
using TalveVio.Tests.Builders;
using Xunit;

namespace TalveVio.Tests.App
{
    /// <summary>
    /// What the app reads and keeps on the device, through its container's services: an EPUB's
    /// chapters, an audiobook's MP4 chapters in both forms, and the local shelf database.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class LocalRulesTests
    {
        private readonly AppFixture app;

        public LocalRulesTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void EpubLoaderOpensABookFile()
        {
            var path = EpubBuilder.Write(Path.Combine(TestEnvironment.DataFolder, Guid.NewGuid() + ".epub"));

            var book = app.Resolve<IEpubLoaderService>().LoadEBookFromFile(path);

            Assert.Equal("The Test Book", book.Title);
            Assert.Equal(new[] { "Ada Writer", "Bo Helper" }, book.Authors);
            var part = Assert.Single(book.NavigationItems);
            Assert.Equal("Part One", part.Title);
            Assert.False(part.IsLinkItem);
            Assert.Equal(new[] { "ch1.xhtml", "ch2.xhtml" }, part.NestedItems.Select(x => x.FilePath));
            // Navigation links keep the bare file name and carry the anchor separately, so
            // ch2.xhtml has the anchor s2.
            Assert.Equal("s2", part.NestedItems[1].Anchor);
            // Section content ids keep the Text/ folder, which the navigation file paths leave
            // out.
            Assert.Equal(new[] { "Text/ch1.xhtml", "Text/ch2.xhtml" }, book.Sections.Select(x => x.ContentId));
            // Character counts run on from section to section: lengths of 10 and 25 would give
            // starts of 0 and 10 and a book count of 35.
            Assert.Equal(0, book.Sections[0].CharacterCountStart);
            Assert.Equal(book.Sections[0].CharacterCountLength, book.Sections[1].CharacterCountStart);
            Assert.Equal(book.Sections.Sum(x => x.CharacterCountLength), book.BookCharacterCount);
            Assert.True(book.Sections[1].CharacterCountLength < EpubBuilder.Chapter2.Length, "the script is not counted");
            var chapter2 = book.ContentElements[1].HtmlContent;
            Assert.StartsWith("<p id=\"s2\">It goes on.</p>", chapter2);
            // The chapter's image is inlined as a base64 data URI, and the script element is
            // removed from the HTML.
            Assert.Contains("src=\"data:image/png;base64,iVBORwECAw==\"", chapter2);
            Assert.DoesNotContain("script", chapter2);
            Assert.Equal("p{margin:0;}", book.StyleSheets["style.css"]);
        }

        [Fact]
        public async Task AudioBookLoaderReadsNeroChaptersAndAQuickTimeChapterTrack()
        {
            var nero = Path.Combine(TestEnvironment.DataFolder, Guid.NewGuid() + ".m4b");
            // Times are given in milliseconds. Starts of 0, 30 000 and 75 500 in a 90 000 ms file
            // become chapters of 0–30, 30–75.5 and 75.5–90 seconds: each chapter ends where the
            // next begins, and the last ends at the file's length.
            Mp4Builder.WriteNeroChapters(nero, 90_000, ("Opening", 0), ("Middle", 30_000), ("Última", 75_500));
            var track = Path.Combine(TestEnvironment.DataFolder, Guid.NewGuid() + ".m4b");
            // The chapter track takes durations, not starts: 40 000 and 60 000 ms in a 100 000 ms
            // file give chapters of 0–40 and 40–100 seconds.
            Mp4Builder.WriteChapterTrack(track, 100_000, ("Intro", 40_000), ("Story", 60_000));
            var loader = app.Resolve<IAudioBookLoaderService>();

            var fromNero = (await loader.GetAudioBookChaptersFromFileAsync(nero)).ToList();
            // The Nero file goes through the path overload and the track file through the stream
            // overload, so both entry points are used.
            var fromTrack = (await loader.GetAudioBookChaptersFromStreamAsync(File.OpenRead(track))).ToList();

            Assert.Equal(new[] { ("Opening", 0.0, 30.0), ("Middle", 30, 75.5), ("Última", 75.5, 90) }, fromNero.Select(x => (x.Title, x.StartTime.TotalSeconds, x.EndTime.TotalSeconds)));
            Assert.Equal(new[] { ("Intro", 0.0, 40.0), ("Story", 40, 100) }, fromTrack.Select(x => (x.Title, x.StartTime.TotalSeconds, x.EndTime.TotalSeconds)));
        }

        [Fact]
        public async Task LocalShelfDatabaseAddsReadsAndUpdates()
        {
            var repository = app.Resolve<IEBookShelfRepositoryService>();
            var id = Guid.NewGuid().ToString();
            var book = new BookShelfItem { Id = id, Title = "Kept", BookType = BookType.Audio, Authors = new[] { new Person { Id = "a1", FirstName = "Ada", LastName = "Writer" } }, Subjects = new[] { "kids" } };

            await repository.SaveAllEbookInfoAsync(new[] { book });
            await repository.SaveProgressAsync(new ReadingProgress { BookId = id, Chapter = "ch1.xhtml", Position = 10 });
            // After two saves for the same book, only the later chapter and position may be read
            // back, and the user-wide list must hold one entry for the book.
            await repository.SaveProgressAsync(new ReadingProgress { BookId = id, Chapter = "ch2.xhtml", Position = 20, Status = "InProgress" });

            Assert.True(await repository.CheckBookExistsInShelfAsync(id));
            var stored = await repository.LoadBookInfoByIdAsync(id);
            // An author's ToString gives the first and last name joined by a space.
            Assert.Equal(("Kept", BookType.Audio, "Ada Writer"), (stored.Title, stored.BookType, stored.Authors.Single().ToString()));
            var progress = await repository.GetReadingProgressForBookAsync(id);
            Assert.Equal(("ch2.xhtml", 20), (progress.Chapter, progress.Position));
            Assert.Single(await repository.GetAllReadingProgressForUserAsync(), x => x.BookId == id);
        }
    }
}
