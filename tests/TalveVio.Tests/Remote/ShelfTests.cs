using System;
using System.Linq;
using System.Threading.Tasks;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Services.Remote;
using Xunit;

namespace TalveVio.Tests.Remote
{
    /// <summary>
    /// The signed-in user's shelf: free books, what is refused for books not bought, reading
    /// progress and ratings.
    /// </summary>
    [Collection(ServerCollection.Name)]
    public class ShelfTests
    {
        private readonly AppServices app = new AppServices();

        [Fact]
        public async Task FreeBookIsAddedOnceAndAPaidOneIsNot()
        {
            await app.NewSignedInUserAsync();

            Assert.True(await app.BookShelf.AddFreeBookToShelfAsync(Seed.Beekeeping));
            Assert.True(await app.BookShelf.AddFreeBookToShelfAsync(Seed.Beekeeping));
            Assert.False(await app.BookShelf.AddFreeBookToShelfAsync(Seed.HighlandRain));

            var shelf = await app.BookShelf.GetBookShelfAsync();
            Assert.Equal(Seed.Beekeeping, shelf.Single().Id);
            Assert.True(await app.BookShelf.CheckBookInUserShelfAsync(Seed.Beekeeping));
            var item = await app.BookShelf.GetBookDetailByIdAsync(Seed.Beekeeping);
            Assert.Equal(("Practical Beekeeping", BookType.Ebook, true), (item.Title, item.BookType, item.HasToC));
            Assert.True(item.BookFileSize > 0 && item.BookFileSize < app.Settings.EBookAutoDownloadSizeLimit);
        }

        [Fact]
        public async Task PaidBookIsRefusedToAUserWhoHasNotBoughtIt()
        {
            await app.ApplyAppConfigAsync();
            await app.NewSignedInUserAsync();
            var book = await app.BookStore.GetBookByIdAsync(Seed.HighlandRain);

            Assert.False(await app.BookShelf.CheckBookInUserShelfAsync(book.Id));
            await Assert.ThrowsAsync<WebServiceRequestException>(() => app.RemoteFiles.GetEbookFileDownloadUriAsync(book.BookFileUri));
            await Assert.ThrowsAsync<WebServiceRequestException>(() => app.EbookStream.GetEbookMetadataAsync(book.Id, book.BookFileUri));
            await Assert.ThrowsAsync<WebServiceRequestException>(() => app.EbookStream.GetEbookSectionAsync(book.Id, book.BookFileUri, "ch1.xhtml"));
            app.Authentication.InvalidateAuthToken();
            await Assert.ThrowsAsync<WebServiceAuthenticationException>(() => app.RemoteFiles.GetEbookFileDownloadUriAsync(book.BookFileUri));
        }

        [Fact]
        public async Task ReadingProgressIsSavedAndFetched()
        {
            await app.NewSignedInUserAsync();
            await app.BookShelf.AddFreeBookToShelfAsync(Seed.CoffeeStories);
            var saved = new ReadingProgress { BookId = Seed.CoffeeStories, Chapter = "ch2.xhtml", Position = 40, Status = "InProgress", LastSync = DateTime.Now };

            Assert.True(await app.ReadingProgress.SaveProgressAsync(saved));

            var progress = (await app.ReadingProgress.FetchAllReadingProgressAsync()).Single();
            Assert.Equal((Seed.CoffeeStories, "ch2.xhtml", 40, "InProgress"), (progress.BookId, progress.Chapter, progress.Position, progress.Status));
            Assert.Equal(saved.LastSync.ToUniversalTime(), progress.LastSync.ToUniversalTime(), TimeSpan.FromMilliseconds(1));
        }

        [Fact]
        public async Task RatingIsSavedAndARefusalIsFalseNotAnError()
        {
            await app.NewSignedInUserAsync();
            await app.BookShelf.AddFreeBookToShelfAsync(Seed.CoffeeStories);
            var bookId = Guid.Parse(Seed.CoffeeStories);

            Assert.True(await app.BookRating.SaveRatingAsync(new BookRating { BookId = bookId, Rating = 5, Review = "Warm." }));
            Assert.True(await app.BookRating.SaveRatingAsync(new BookRating { BookId = bookId, Rating = 4, Review = "Warm, and short." }));
            app.Authentication.InvalidateAuthToken();
            Assert.False(await app.BookRating.SaveRatingAsync(new BookRating { BookId = bookId, Rating = 2 }));

            var rating = (await app.BookRating.GetAllRatingAsync(Seed.CoffeeStories)).Single();
            Assert.Equal((4, "Warm, and short."), (rating.Rating, rating.Review));
            Assert.True(DateTime.Now - rating.CreatedDate < TimeSpan.FromMinutes(1));
        }
    }
}
