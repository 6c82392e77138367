/*
 * Reads the book store catalog (full lists, audio-only, e-book-only, free, new-arrival and
 * top-seller lists, and single book details), caching each response for seven days under its
 * request URI. List reads follow one path: offline with an unexpired entry returns the cached
 * list; otherwise the web provider is called, each returned book gets Author and AuthorId from its
 * first Authors entry, and a non-empty result is cached. GetBooks holds that path, while
 * GetAllBooksAsync and the unpaged GetAudioBooksOnlyAsync repeat it inline. GetBookByIdAsync
 * differs in never calling the network while offline.
 */
using TalveVio.Mobile.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalveVio.Mobile.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;

namespace TalveVio.Mobile.Services.Remote
{
    /// <summary>
    /// The endpoint is read from settingService on every call rather than stored; the constants
    /// below are paths relative to it.
    /// </summary>
    public class BookStoreService : IBookStoreService
    {
        const uint BookStoreCacheDurationInDays = 7;
        const string NewArrivalsUrl = "ws/store/new-arrivals";
        const string StoreAudioOnly = "ws/store/audiobooks";
        const string StoreDetailUrl = "ws/store/book-detail";
        const string StoreEBookOnly = "ws/store/ebooks";
        const string StoreFreeBooks = "ws/store/free-books";
        const string StoreUrl = "ws/store/books";
        const string TopSellersUrl = "ws/store/top-sellers";

        readonly ICacheService cacheService;
        readonly ISettingService settingService;
        readonly IWebRequestProvider webRequestProvider;

        public BookStoreService(ICacheService cacheService, IWebRequestProvider webRequestProvider, ISettingService settingService)
        {
            this.cacheService = cacheService;
            this.webRequestProvider = webRequestProvider;
            this.settingService = settingService;
        }

        public async Task<IEnumerable<BookInfo>> GetAllBooksAsync()
        {
            // Unpaged requests ask for page 0 with size 0; because the URI is the cache key,
            // GetBooksAsync(0, 0) builds the same URI and shares this entry.
            string uri = UriHelper.CombineUri(settingService.BookStoreEndPoint, $"{StoreUrl}?currentPage=0&pageSize=0");

            // Offline with an expired entry falls through to the network call below.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet && !cacheService.IsExpired(uri))
            {
                return cacheService.Get<IEnumerable<BookInfo>>(uri);
            }

            IEnumerable<BookInfo> books = await webRequestProvider.GetAsync<IEnumerable<BookInfo>>(uri).ConfigureAwait(false);

            // A null or empty response is returned but not cached, and this call leaves any older
            // entry under the URI untouched.
            if (books != null && books.Any())
            {
                // Author takes the ToString() of the first listed author and AuthorId its Id; a
                // book with an empty Authors list gets null for both, while a null Authors makes
                // FirstOrDefault throw ArgumentNullException.
                books.ToList().ForEach(x => x.Author = x.Authors.FirstOrDefault()?.ToString());
                books.ToList().ForEach(x => x.AuthorId = x.Authors.FirstOrDefault()?.Id);
                cacheService.Add<IEnumerable<BookInfo>>(uri, books, TimeSpan.FromDays(BookStoreCacheDurationInDays));
            }

            return books;
        }

        public async Task<IEnumerable<BookInfo>> GetAudioBooksOnlyAsync()
        {
            // Same offline check, author fill and non-empty caching as GetBooks, written out
            // inline.
            string uri = UriHelper.CombineUri(settingService.BookStoreEndPoint, $"{StoreAudioOnly}?currentPage=0&pageSize=0");

            if (Connectivity.NetworkAccess != NetworkAccess.Internet && !cacheService.IsExpired(uri))
            {
                return cacheService.Get<IEnumerable<BookInfo>>(uri);
            }

            IEnumerable<BookInfo> books = await webRequestProvider.GetAsync<IEnumerable<BookInfo>>(uri).ConfigureAwait(false);

            if (books != null && books.Any())
            {
                books.ToList().ForEach(x => x.Author = x.Authors.FirstOrDefault()?.ToString());
                books.ToList().ForEach(x => x.AuthorId = x.Authors.FirstOrDefault()?.Id);
                cacheService.Add<IEnumerable<BookInfo>>(uri, books, TimeSpan.FromDays(BookStoreCacheDurationInDays));
            }

            return books;
        }


        public async Task<IEnumerable<BookInfo>> GetAudioBooksOnlyAsync(uint currentPage, uint pageSize)
        {
            string uri = UriHelper.CombineUri(settingService.BookStoreEndPoint,
                $"{StoreAudioOnly}?currentPage={currentPage}&pageSize={pageSize}");

            return await GetBooks(uri).ConfigureAwait(false);
        }

        public async Task<BookInfo> GetBookByIdAsync(string bookId)
        {
            string uri = UriHelper.CombineUri(settingService.BookStoreEndPoint, $"{StoreDetailUrl}?bookId={bookId}");

            // Offline, the network is never tried: an expired entry yields null rather than a
            // request.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                if (cacheService.IsExpired(uri))
                {
                    return null;
                }
                else
                {
                    return cacheService.Get<BookInfo>(uri);
                }
            }

            BookInfo book = await webRequestProvider.GetAsync<BookInfo>(uri).ConfigureAwait(false);

            // A null book is returned uncached; otherwise its author fields are filled before it
            // is stored, so cached copies already carry them.
            if (book != null)
            {
                book.Author = book.Authors.FirstOrDefault()?.ToString();
                book.AuthorId = book.Authors.FirstOrDefault()?.Id;
                cacheService.Add<BookInfo>(uri, book, TimeSpan.FromDays(BookStoreCacheDurationInDays));
            }

            return book;
        }

        public async Task<IEnumerable<BookInfo>> GetBooksAsync(uint currentPage, uint pageSize)
        {
            string uri = UriHelper.CombineUri(settingService.BookStoreEndPoint,
                $"{StoreUrl}?currentPage={currentPage}&pageSize={pageSize}");

            return await GetBooks(uri).ConfigureAwait(false);
        }

        public async Task<IEnumerable<BookInfo>> GetEBooksOnlyAsync()
        {
            // The unpaged e-book, free-book, new-arrival and top-seller reads all build a page-0,
            // size-0 URI and hand it to GetBooks.
            string uri = UriHelper.CombineUri(settingService.BookStoreEndPoint, $"{StoreEBookOnly}?currentPage=0&pageSize=0");

            return await GetBooks(uri).ConfigureAwait(false);
        }

        public async Task<IEnumerable<BookInfo>> GetEBooksOnlyAsync(uint currentPage, uint pageSize)
        {
            string uri = UriHelper.CombineUri(settingService.BookStoreEndPoint,
                $"{StoreEBookOnly}?currentPage={currentPage}&pageSize={pageSize}");

            return await GetBooks(uri).ConfigureAwait(false);
        }

        public async Task<IEnumerable<BookInfo>> GetFreeBooksAsync()
        {
            string uri = UriHelper.CombineUri(settingService.BookStoreEndPoint, $"{StoreFreeBooks}?currentPage=0&pageSize=0");

            return await GetBooks(uri).ConfigureAwait(false);
        }

        public async Task<IEnumerable<BookInfo>> GetFreeBooksAsync(uint currentPage, uint pageSize)
        {
            string uri = UriHelper.CombineUri(settingService.BookStoreEndPoint,
                $"{StoreFreeBooks}?currentPage={currentPage}&pageSize={pageSize}");

            return await GetBooks(uri).ConfigureAwait(false);
        }

        public async Task<IEnumerable<BookInfo>> GetNewArrivalsAsync()
        {
            string uri = UriHelper.CombineUri(settingService.BookStoreEndPoint, $"{NewArrivalsUrl}?currentPage=0&pageSize=0");

            return await GetBooks(uri).ConfigureAwait(false);
        }

        public async Task<IEnumerable<BookInfo>> GetNewArrivalsAsync(uint currentPage, uint pageSize)
        {
            string uri = UriHelper.CombineUri(settingService.BookStoreEndPoint,
                $"{NewArrivalsUrl}?currentPage={currentPage}&pageSize={pageSize}");

            return await GetBooks(uri).ConfigureAwait(false);
        }

        public async Task<IEnumerable<BookInfo>> GetTopSellersAsync()
        {
            string uri = UriHelper.CombineUri(settingService.BookStoreEndPoint, $"{TopSellersUrl}?currentPage=0&pageSize=0");

            return await GetBooks(uri).ConfigureAwait(false);
        }

        /// <summary>
        /// Callers pass the complete URI including its query, which becomes the cache key, so page
        /// 2 of size 20 and page 0 of size 20 of the same list are separate entries.
        /// </summary>
        async Task<IEnumerable<BookInfo>> GetBooks(string uri)
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet && !cacheService.IsExpired(uri))
            {
                return cacheService.Get<IEnumerable<BookInfo>>(uri);
            }
            
            IEnumerable<BookInfo> books = await webRequestProvider.GetAsync<IEnumerable<BookInfo>>(uri).ConfigureAwait(false);

            if (books != null && books.Any())
            {
                books.ToList().ForEach(x => x.Author = x.Authors.FirstOrDefault()?.ToString());
                books.ToList().ForEach(x => x.AuthorId = x.Authors.FirstOrDefault()?.Id);
                cacheService.Add<IEnumerable<BookInfo>>(uri, books, TimeSpan.FromDays(BookStoreCacheDurationInDays));
            }

            return books;
        }
    }
}
