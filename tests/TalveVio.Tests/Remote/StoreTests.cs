using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using TalveVio.Mobile.Models;
using Xunit;

namespace TalveVio.Tests.Remote
{
    /// <summary>
    /// The store as browsed signed out: lists and paging, book detail, app config and samples.
    /// </summary>
    [Collection(ServerCollection.Name)]
    public class StoreTests
    {
        private readonly AppServices app = new AppServices();

        [Fact]
        public async Task StorePagesCountFromOneAndZeroSizeGivesAll()
        {
            var all = (await app.BookStore.GetAllBooksAsync()).ToList();
            var pages = new[] { 1u, 2u, 3u }.Select(x => app.BookStore.GetBooksAsync(x, 4).Result.ToList()).ToList();

            Assert.Equal(9, all.Count);
            Assert.Equal(all.Select(x => x.Id), pages.SelectMany(x => x).Select(x => x.Id));
            Assert.Equal(new[] { 4, 4, 1 }, pages.Select(x => x.Count));
            Assert.Empty(await app.BookStore.GetBooksAsync(4, 4));
            var saltRoad = all.First(x => x.Id == Seed.SaltRoad);
            Assert.Equal(("Meron Tadesse", Seed.MeronTadesse), (saltRoad.Author, saltRoad.AuthorId));
            Assert.Equal(all.OrderByDescending(x => x.CreatedDate).Select(x => x.Id), all.Select(x => x.Id));
        }

        [Fact]
        public async Task FormatFreeNewAndTopSellerListsFilterTheStore()
        {
            var ebooks = (await app.BookStore.GetEBooksOnlyAsync()).ToList();
            var audiobooks = (await app.BookStore.GetAudioBooksOnlyAsync()).ToList();
            var free = (await app.BookStore.GetFreeBooksAsync()).ToList();
            var newArrivals = (await app.BookStore.GetNewArrivalsAsync()).ToList();
            var topSellers = (await app.BookStore.GetTopSellersAsync()).ToList();

            Assert.Equal(6, ebooks.Count);
            Assert.All(ebooks, x => Assert.Equal(BookType.Ebook, x.BookType));
            Assert.Equal(3, audiobooks.Count);
            Assert.All(audiobooks, x => Assert.Equal(BookType.Audio, x.BookType));
            Assert.Equal(audiobooks.Take(2).Select(x => x.Id), (await app.BookStore.GetAudioBooksOnlyAsync(1, 2)).Select(x => x.Id));
            Assert.Equal(4, free.Count);
            Assert.All(free, x => Assert.True(x.IsFree && !x.PriceInfos.Any()));
            Assert.Equal(free.Skip(2).Select(x => x.Id), (await app.BookStore.GetFreeBooksAsync(2, 2)).Select(x => x.Id));
            Assert.Equal(ebooks.Skip(5).Select(x => x.Id), (await app.BookStore.GetEBooksOnlyAsync(2, 5)).Select(x => x.Id));
            Assert.Equal(newArrivals.OrderByDescending(x => x.CreatedDate).Select(x => x.Id), newArrivals.Select(x => x.Id));
            Assert.Equal(newArrivals.Skip(3).Select(x => x.Id), (await app.BookStore.GetNewArrivalsAsync(2, 3)).Select(x => x.Id));
            Assert.Equal(Seed.SaltRoad, topSellers.First().Id);
            Assert.DoesNotContain(topSellers, x => x.IsFree);
        }

        [Fact]
        public async Task BookDetailIsTheBookOrNull()
        {
            var book = await app.BookStore.GetBookByIdAsync(Seed.SaltRoad);

            Assert.Equal(("The Salt Road", BookType.Ebook, "Meron Tadesse"), (book.Title, book.BookType, book.Author));
            var usd = book.PriceInfos.Single(x => x.CurrencyType == "USD");
            Assert.Equal((4.99m, "$4.99"), (usd.Price, usd.PriceDisplay));
            Assert.Equal(new[] { "Fiction", "History" }, book.Subjects);
            Assert.StartsWith(app.Settings.BookStoreEndPoint + "images/", book.CoverImageFileUri);
            Assert.Null(await app.BookStore.GetBookByIdAsync(Guid.NewGuid().ToString()));
        }

        [Fact]
        public async Task AppConfigGivesTheDownloadLimitsAndTheBookContainer()
        {
            await app.ApplyAppConfigAsync();

            Assert.Equal(60_000, app.Settings.EBookAutoDownloadSizeLimit);
            Assert.True(app.Settings.AudioBookAutoDownloadSizeLimit > 60_000);
            Assert.Equal("books", app.Settings.AzureStorageContainerName);
        }

        [Fact]
        public async Task SamplesAreServedWithoutSigningIn()
        {
            var ebook = await app.EbookStream.GetSampleForEBookAsync(Seed.SaltRoad);
            var audio = await app.EbookStream.GetSampleForAudioBookAsync(Seed.BedtimeTales);

            var section = ebook.SampleMetadata.SectionMetas.Single();
            var content = ebook.SampleContents.Single(x => x.FilePath == section.FilePath);
            Assert.Equal(("ch1.xhtml", 0, content.Length), (section.FilePath, section.StartLength, section.Length));
            Assert.Equal(section.Length, ebook.SampleMetadata.BookLength);
            Assert.StartsWith("<h1 id=\"s1\">The Flats</h1>", content.HtmlContent);
            Assert.Equal(new[] { "Meron Tadesse" }, ebook.SampleMetadata.Authors);
            Assert.Equal(("Audio", Seed.BedtimeTales), (audio.BookType, audio.BookId));
            using var http = new HttpClient();
            var file = new MemoryStream(await http.GetByteArrayAsync(audio.FileCloudUri));
            var chapters = await app.AudioBookLoader.GetAudioBookChaptersFromStreamAsync(file);
            Assert.Equal(("The Sleepy Lion", 60.0), (chapters.Single().Title, chapters.Single().EndTime.TotalSeconds));
        }
    }
}
