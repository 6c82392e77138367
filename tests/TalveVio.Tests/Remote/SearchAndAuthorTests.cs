using System.Linq;
using System.Threading.Tasks;
using TalveVio.Mobile.Models;
using Xunit;

namespace TalveVio.Tests.Remote
{
    /// <summary>
    /// Categories, keyword search, authors and the author's own sales report.
    /// </summary>
    [Collection(ServerCollection.Name)]
    public class SearchAndAuthorTests
    {
        private readonly AppServices app = new AppServices();

        [Fact]
        public async Task CategoriesComeFromTheSubjectsAndMatchInAnyCase()
        {
            var options = await app.Search.GetSearchOptionsAsync();
            var kids = (await app.Search.GetBooksForCategoryAsync("Kids")).ToList();

            Assert.Contains("kids", options.Subjects);
            Assert.Equal(new[] { "Little Gazelle Finds Home", "Counting Stars with Abebe", "Bedtime Tales" }, kids.Select(x => x.Title));
            Assert.All(kids, x => Assert.Contains("kids", x.Subjects));
        }

        [Fact]
        public async Task KeywordSearchFindsBooks()
        {
            var byTitle = (await app.Search.SearchAsync("salt road")).ToList();
            var byAuthor = (await app.Search.SearchBooksByKeywordAsync("Bekele")).ToList();
            var withAmpersand = await app.Search.SearchAsync("salt & pepper");

            Assert.Equal(new[] { BookType.Audio, BookType.Ebook }, byTitle.Select(x => x.BookType));
            Assert.Equal(3, byAuthor.Count);
            Assert.All(byAuthor, x => Assert.Equal("Bekele", x.Authors.Single().LastName));
            Assert.Empty(withAmpersand);
        }

        [Fact]
        public async Task AuthorsAreListedPagedRankedAndShownWithTheirBooks()
        {
            var all = (await app.AuthorProfiles.GetAllAuthorsAsync()).ToList();
            var pages = (await app.AuthorProfiles.GetAllAuthorsAsync(1, 3)).Concat(await app.AuthorProfiles.GetAllAuthorsAsync(2, 3));
            var top = (await app.AuthorProfiles.GetTopAuthorsAsync()).ToList();
            var meron = await app.AuthorProfiles.GetAuthorProfileByIdAsync(Seed.MeronTadesse);

            Assert.Equal(4, all.Count);
            Assert.Equal(all.Select(x => x.Id), pages.Select(x => x.Id));
            Assert.Equal(Seed.MeronTadesse, top.First().Id);
            Assert.Equal(("Meron", "Tadesse"), (meron.FirstName, meron.LastName));
            Assert.Contains("travellers", meron.Biography);
            Assert.Equal(3, meron.BooksByAuthor.Count());
            Assert.Contains(meron.BooksByAuthor, x => x.Id == Seed.SaltRoad);
        }

        [Fact]
        public async Task AuthorSeesTheSalesOfOwnBooksOnly()
        {
            Assert.True((await app.Authentication.LoginAsync(Seed.AuthorEmail, Seed.AuthorPassword)).Succeeded);
            var authorId = await app.AuthorProfiles.GetAuthorIdForLoggedInUser();
            var profile = await app.AuthorProfiles.GetAuthorProfileByIdAsync(authorId);

            var report = (await app.AuthorProfiles.GetSalesReportforAuthor(authorId, profile.BooksByAuthor.Select(x => x.Id).Append(Seed.HighlandRain))).ToList();

            Assert.Equal(Seed.MeronTadesse, authorId);
            Assert.Equal(profile.BooksByAuthor.Select(x => x.Id).OrderBy(x => x), report.Select(x => x.BookId).OrderBy(x => x));
            Assert.Equal(2, report.Single(x => x.BookId == Seed.SaltRoad).SalesCount);
            await app.Authentication.LogoutAsync();
            Assert.True((await app.Authentication.LoginAsync(Seed.ReaderEmail, Seed.ReaderPassword)).Succeeded);
            Assert.Equal(string.Empty, await app.AuthorProfiles.GetAuthorIdForLoggedInUser());
        }
    }
}
