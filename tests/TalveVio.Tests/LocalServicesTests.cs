using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Services;
using TalveVio.Tests.Builders;
using Xunit;

namespace TalveVio.Tests
{
    /// <summary>
    /// The services that work on the device alone: books and audio on disk, the cache, the local
    /// shelf and the settings.
    /// </summary>
    public class LocalServicesTests
    {
        [Fact]
        public void EpubLoaderOpensABookFile()
        {
            var path = EpubBuilder.Write(Path.Combine(TestEnvironment.DataFolder, Guid.NewGuid() + ".epub"));

            var book = new EpubLoaderService(new CacheService()).LoadEBookFromFile(path);

            Assert.Equal("The Test Book", book.Title);
            Assert.Equal(new[] { "Ada Writer", "Bo Helper" }, book.Authors);
            var part = Assert.Single(book.NavigationItems);
            Assert.Equal("Part One", part.Title);
            Assert.False(part.IsLinkItem);
            Assert.Equal(new[] { "ch1.xhtml", "ch2.xhtml" }, part.NestedItems.Select(x => x.FilePath));
            Assert.Equal("s2", part.NestedItems[1].Anchor);
            Assert.Equal(new[] { "ch1.xhtml", "ch2.xhtml" }, book.Sections.Select(x => x.ContentId));
            Assert.Equal(0, book.Sections[0].CharacterCountStart);
            Assert.Equal(book.Sections[0].CharacterCountLength, book.Sections[1].CharacterCountStart);
            Assert.Equal(book.Sections.Sum(x => x.CharacterCountLength), book.BookCharacterCount);
            Assert.True(book.Sections[1].CharacterCountLength < EpubBuilder.Chapter2.Length, "the script is not counted");
            var chapter2 = book.ContentElements[1].HtmlContent;
            Assert.StartsWith("<p id=\"s2\">It goes on.</p>", chapter2);
            Assert.Contains("src=\"data:image/png;base64,iVBORwECAw==\"", chapter2);
            Assert.DoesNotContain("script", chapter2);
            Assert.Equal("p{margin:0;}", book.StyleSheets["style.css"]);
        }

        [Fact]
        public async Task AudioBookLoaderReadsNeroChaptersEndingAtTheBooksEnd()
        {
            var path = Path.Combine(TestEnvironment.DataFolder, Guid.NewGuid() + ".m4b");
            Mp4Builder.WriteNeroChapters(path, 90_000, ("Opening", 0), ("Middle", 30_000), ("Última", 75_500));

            var chapters = (await new AudioBookLoaderService(new CrashReportingService(), new CacheService()).GetAudioBookChaptersFromFileAsync(path)).ToList();

            Assert.Equal(new[] { "Opening", "Middle", "Última" }, chapters.Select(x => x.Title));
            Assert.Equal(new[] { 0, 30, 75.5 }, chapters.Select(x => x.StartTime.TotalSeconds));
            Assert.Equal(new[] { 30, 75.5, 90 }, chapters.Select(x => x.EndTime.TotalSeconds));
        }

        [Fact]
        public async Task AudioBookLoaderReadsAQuickTimeChapterTrack()
        {
            var path = Path.Combine(TestEnvironment.DataFolder, Guid.NewGuid() + ".m4b");
            Mp4Builder.WriteChapterTrack(path, 100_000, ("Intro", 40_000), ("Story", 60_000));

            var chapters = (await new AudioBookLoaderService(new CrashReportingService(), new CacheService()).GetAudioBookChaptersFromStreamAsync(File.OpenRead(path))).ToList();

            Assert.Equal(new[] { "Intro", "Story" }, chapters.Select(x => x.Title));
            Assert.Equal(new[] { 0, 40.0 }, chapters.Select(x => x.StartTime.TotalSeconds));
            Assert.Equal(new[] { 40, 100.0 }, chapters.Select(x => x.EndTime.TotalSeconds));
        }

        [Fact]
        public void CachedValueExpires()
        {
            var cache = new CacheService();
            var key = "expiring-" + Guid.NewGuid();

            Assert.True(cache.IsExpired(key), "a missing entry counts as expired");
            cache.Add(key, new[] { 1, 2 }, TimeSpan.FromMilliseconds(300));
            Assert.False(cache.IsExpired(key));
            Assert.Equal(new[] { 1, 2 }, cache.Get<int[]>(key));
            Thread.Sleep(400);
            Assert.True(cache.IsExpired(key));
        }

        [Fact]
        public async Task LocalShelfDatabaseAddsReadsAndUpdates()
        {
            var repository = new EBookShelfRepositoryService(new BookShelfLocalStoreFactory());
            var id = Guid.NewGuid().ToString();
            var book = new BookShelfItem { Id = id, Title = "Kept", BookType = BookType.Audio, Authors = new[] { new Person { Id = "a1", FirstName = "Ada", LastName = "Writer" } }, Subjects = new[] { "kids" } };

            await repository.SaveAllEbookInfoAsync(new[] { book });
            await repository.SaveProgressAsync(new ReadingProgress { BookId = id, Chapter = "ch1.xhtml", Position = 10 });
            await repository.SaveProgressAsync(new ReadingProgress { BookId = id, Chapter = "ch2.xhtml", Position = 20, Status = "InProgress" });

            Assert.True(await repository.CheckBookExistsInShelfAsync(id));
            var stored = await new EBookShelfRepositoryService(new BookShelfLocalStoreFactory()).LoadBookInfoByIdAsync(id);
            Assert.Equal("Kept", stored.Title);
            Assert.Equal(BookType.Audio, stored.BookType);
            Assert.Equal("Ada Writer", stored.Authors.Single().ToString());
            var progress = await repository.GetReadingProgressForBookAsync(id);
            Assert.Equal(("ch2.xhtml", 20), (progress.Chapter, progress.Position));
            Assert.Single(await repository.GetAllReadingProgressForUserAsync(), x => x.BookId == id);

            await repository.ClearAllLocalData();
            Assert.False(await repository.CheckBookExistsInShelfAsync(id));
            Assert.Null(await repository.GetReadingProgressForBookAsync(id));
        }

        [Fact]
        public void SettingSurvivesANewSettingService()
        {
            var settings = new SettingService();
            settings.ReaderFontSize = 24;
            settings.AudioBookNarrationSpeed = 1.5f;
            settings.AuthAccessToken = "token-1";
            settings["currency"] = "ETB";

            var later = new SettingService();

            Assert.Equal(24, later.ReaderFontSize);
            Assert.Equal(1.5f, later.AudioBookNarrationSpeed);
            Assert.Equal("token-1", later.AuthAccessToken);
            Assert.Equal("ETB", later["currency"]);
            Assert.True(File.Exists(Path.Combine(TestEnvironment.DataFolder, "preferences.json")));
        }
    }
}
