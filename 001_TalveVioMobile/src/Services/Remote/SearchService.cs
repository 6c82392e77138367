/*
 * Looks up books by category or keyword and fetches the available search options from the book
 * store endpoint. Category results and search options are cached for one day each and read offline
 * only while unexpired; both keyword searches call the web provider directly. The category search
 * and SearchBooksByKeywordAsync POST a SearchRequest to the same category path and differ only in
 * which request fields they set, while SearchAsync sends its term in a GET query string.
 */
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Utilities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace TalveVio.Mobile.Services.Remote
{
    public class SearchService : ISearchService
    {
        const string SearchByKeywordUrl = "ws/search/key";
        const string SearchUrl = "ws/search/category";
        const string SearchOptionsUrl = "ws/search-options";

        const uint SearchOptionsCacheDurationInDays = 1;
        const uint SearchResultCacheDurationInDays = 1;
        readonly ICacheService cacheService;
        readonly ISettingService settingService;
        readonly IWebRequestProvider webRequestProvider;

        public SearchService(ICacheService cacheService, ISettingService settingService, IWebRequestProvider webRequestProvider)
        {
            this.cacheService = cacheService;
            this.settingService = settingService;
            this.webRequestProvider = webRequestProvider;
        }
        public async Task<IEnumerable<BookInfo>> GetBooksForCategoryAsync(string category)
        {
            string uri = UriHelper.CombineUri(settingService.BookStoreEndPoint, SearchUrl);
            SearchRequest request = new SearchRequest
            {
                Subject = category,
                Audience = null,
                FormatType = null,
                Language = null
            };

            // The POST URI is the same for every category, so the category is appended to form the
            // key: category Fiction keys on the URI followed by /Fiction.
            string cacheKey = uri + "/" + category;
            // Offline with an expired entry falls through to the POST below.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet && !cacheService.IsExpired(cacheKey))
            {
                return cacheService.Get<IEnumerable<BookInfo>>(cacheKey);
            }
            
            var books = await webRequestProvider.PostAsync<SearchRequest, IEnumerable<BookInfo>>(uri, request).ConfigureAwait(false);

            // A null result is not cached, but an empty list is.
            if (books != null)
            {
                cacheService.Add<IEnumerable<BookInfo>>(cacheKey, books, TimeSpan.FromDays(SearchResultCacheDurationInDays));
            }

            return books;
        }

        public async Task<SearchOptions> GetSearchOptionsAsync()
        {
            string uri = UriHelper.CombineUri(settingService.BookStoreEndPoint, SearchOptionsUrl);

            if (Connectivity.NetworkAccess != NetworkAccess.Internet && !cacheService.IsExpired(uri))
            {
                return cacheService.Get<SearchOptions>(uri);
            }

            SearchOptions options = await webRequestProvider.GetAsync<SearchOptions>(uri).ConfigureAwait(false);

            if (options != null)
            {
                cacheService.Add<SearchOptions>(uri, options, TimeSpan.FromDays(SearchOptionsCacheDurationInDays));
            }

            return options;
        }

        public async Task<IEnumerable<TalveVio.Mobile.Models.BookInfo>> SearchAsync(string keywords)
        {
            // Uri.EscapeDataString encodes the term, so war & peace is sent as war%20%26%20peace;
            // null keywords throw ArgumentNullException before any request.
            var uri = TalveVio.Mobile.Utilities.UriHelper.CombineUri(settingService.BookStoreEndPoint, $"{SearchByKeywordUrl}?term={Uri.EscapeDataString(keywords)}");

            return await webRequestProvider.GetAsync<IEnumerable<TalveVio.Mobile.Models.BookInfo>>(uri).ConfigureAwait(false);
        }

        public async Task<IEnumerable<BookInfo>> SearchBooksByKeywordAsync(string keywords)
        {
            string uri = UriHelper.CombineUri(settingService.BookStoreEndPoint, SearchUrl);

            // Only Key is set, the other request fields keep their defaults, and the result is
            // neither cached nor served offline.
            SearchRequest request = new SearchRequest
            {
                Key = keywords
            };

            return await webRequestProvider.PostAsync<SearchRequest, IEnumerable<BookInfo>>(uri, request).ConfigureAwait(false);
        }
    }
}
