/*
 * Wraps the user's shelf calls on the bookshelf endpoint: adding a free book, fetching one shelf
 * item or the whole shelf, and checking whether a book is on the shelf. Book ids are appended to
 * the query string as given. Only the membership check catches errors; the other calls let
 * exceptions from the web request provider reach the caller.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Utilities;

namespace TalveVio.Mobile.Services.Remote
{
    public class BookShelfService : IBookShelfService
    {
        private const string ShelfApiUrl = "ws/shelf";

        private readonly ISettingService settingService;
        private readonly IWebRequestProvider webRequestProvider;

        public BookShelfService(IWebRequestProvider webRequestPrvider, ISettingService settingService)
        {
            webRequestProvider = webRequestPrvider;
            this.settingService = settingService;
        }

        public async Task<bool> AddFreeBookToShelfAsync(string bookId)
        {
            // The book id is sent both in the query string and as the POST body.
            var uri = UriHelper.CombineUri(settingService.BookShelfEndPoint, ShelfApiUrl + "/add/free?bookId=" + bookId);

            return await webRequestProvider.PostAsync<string, bool>(uri, bookId)
                .ConfigureAwait(false);
        }

        public async Task<bool> CheckBookInUserShelfAsync(string bookId)
        {
            try
            {
                var uri = UriHelper.CombineUri(settingService.BookShelfEndPoint, ShelfApiUrl + "/book-detail?bookId=" + bookId);
                var bookShelfItem = await webRequestProvider.GetAsync<BookShelfItem>(uri).ConfigureAwait(false);
                // A book is on the shelf only when the returned item's Id equals the requested id;
                // a null item or a different id gives false.
                return bookShelfItem?.Id == bookId;
            }
            catch (WebServiceRequestException)
            {
                return false;
            }
            catch (WebServiceAuthenticationException)
            {
                return false;
            }
        }

        public async Task<BookShelfItem> GetBookDetailByIdAsync(string bookId)
        {
            var uri = UriHelper.CombineUri(settingService.BookShelfEndPoint, ShelfApiUrl + "/book-detail?bookId="+ bookId);

            return await webRequestProvider.GetAsync<BookShelfItem>(uri).ConfigureAwait(false);
        }

        public async Task<IEnumerable<BookShelfItem>> GetBookShelfAsync()
        {
            var uri = UriHelper.CombineUri(settingService.BookShelfEndPoint, ShelfApiUrl + "/book-info");

            return await webRequestProvider.GetAsync<IEnumerable<BookShelfItem>>(uri).ConfigureAwait(false);
        }
    }
}
