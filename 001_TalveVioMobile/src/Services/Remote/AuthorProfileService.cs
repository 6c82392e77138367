/*
 * Fetches author lists, single author profiles, the logged-in user's author id and per-author
 * sales reports from the book store endpoint, routing most reads through the shared cache service.
 * Each URI is built by joining settingService.BookStoreEndPoint with a relative path, and that
 * URI, or a key derived from it, is what the cache is keyed on. Both list overloads share
 * GetAuthors. The single-profile and sales-report reads have a stricter offline branch that
 * returns null instead of calling the network. The author-id lookup goes straight to the web
 * provider with no caching.
 */
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Utilities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace TalveVio.Mobile.Services.Remote
{
    /// <summary>
    /// Author lists and profiles are cached for 30 days and sales reports for 60 minutes, keyed by
    /// the request URI (a sales report also by its author and books). Offline reads are served
    /// from the cache only while the entry is unexpired.
    /// </summary>
    public class AuthorProfileService : IAuthorProfileService
    {
        const string AuthorProfileBaseUrl = "ws/author-profile-info";
        const uint AuthorProfileCacheDurationInDays = 30;
        const uint AuthorSalesReportCacheInMinutes = 60;
        const string SalesReportApiEndPoint = "ws/reports/author";

        readonly ICacheService cacheService;
        readonly ISettingService settingService;
        readonly IWebRequestProvider webRequestProvider;

        public AuthorProfileService(ICacheService cacheService, ISettingService settingService, IWebRequestProvider webRequestProvider)
        {
            this.cacheService = cacheService;
            this.settingService = settingService;
            this.webRequestProvider = webRequestProvider;
        }

        public async Task<IEnumerable<AuthorProfile>> GetAllAuthorsAsync()
        {
            string uri = UriHelper.CombineUri(settingService.BookStoreEndPoint, $"{AuthorProfileBaseUrl}/all");

            return await GetAuthors(uri).ConfigureAwait(false);
        }

        public async Task<IEnumerable<AuthorProfile>> GetAllAuthorsAsync(uint currentPage, uint pageSize)
        {
            string uri = UriHelper.CombineUri(settingService.BookStoreEndPoint, $"{AuthorProfileBaseUrl}/all?currentPage={currentPage}&pageSize={pageSize}");

            return await GetAuthors(uri);
        }

        /// <summary>
        /// Uncached and without a connectivity check, so this always goes to the web provider; note
        /// it uses the sales-report path rather than the profile path.
        /// </summary>
        public async Task<string> GetAuthorIdForLoggedInUser()
        {
            string uri = UriHelper.CombineUri(settingService.BookStoreEndPoint, $"{SalesReportApiEndPoint}/author-id");

            return await webRequestProvider.GetAsync<string>(uri).ConfigureAwait(false);
        }

        public async Task<AuthorProfile> GetAuthorProfileByIdAsync(string authorId)
        {
            // The URI doubles as the cache key, so each author id gets its own entry; authorId a1
            // keys on the URI ending author-profile-info?authorId=a1.
            string uri = UriHelper.CombineUri(settingService.BookStoreEndPoint, $"{AuthorProfileBaseUrl}?authorId={authorId}");

            // Offline, the network is never tried: an unexpired entry is returned and an expired
            // one yields null, so callers must handle null.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                if (cacheService.IsExpired(uri))
                {
                    return null;
                }
                else
                {
                    return cacheService.Get<AuthorProfile>(uri);
                }
            }

            AuthorProfile author = await webRequestProvider.GetAsync<AuthorProfile>(uri).ConfigureAwait(false);

            // Stored without a null check, unlike the book store and search services, for 30 days
            // counted from this fetch.
            cacheService.Add<AuthorProfile>(uri, author, TimeSpan.FromDays(AuthorProfileCacheDurationInDays));

            return author;
        }

        public async Task<IEnumerable<SalesReport>> GetSalesReportforAuthor(string authorId, IEnumerable<string> bookIdList)
        {
            // The posted URI is fixed, so the cache key adds the author and the book ids: an
            // offline read returns only the report fetched for them.
            string uri = UriHelper.CombineUri(settingService.BookStoreEndPoint, $"{SalesReportApiEndPoint}/sales-count");
            // Example: authorId a1 with books b1, b2 gives a key ending
            // sales-count?authorId=a1&bookIds=b1,b2; the same ids as b2,b1 form a different key,
            // an empty list ends in bookIds=, and a null bookIdList makes string.Join throw
            // ArgumentNullException.
            string cacheKey = $"{uri}?authorId={authorId}&bookIds={string.Join(",", bookIdList)}";

            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                if (cacheService.IsExpired(cacheKey)) 
                {
                    return null;
                }
                else 
                {
                    return cacheService.Get<IEnumerable<SalesReport>>(cacheKey);
                }
            }
            
            // Only the book ids form the POST body; the author id appears in the cache key but not
            // in the request.
            var salesReport = await webRequestProvider.PostAsync<IEnumerable<string>, IEnumerable<SalesReport>>(uri,bookIdList).ConfigureAwait(false);

            cacheService.Add<IEnumerable<SalesReport>>(cacheKey, salesReport,TimeSpan.FromMinutes(AuthorSalesReportCacheInMinutes));

            return salesReport;
        }

        public async Task<IEnumerable<AuthorProfile>> GetTopAuthorsAsync()
        {
            string uri = UriHelper.CombineUri(settingService.BookStoreEndPoint, $"{AuthorProfileBaseUrl}/top-rated");

            // Only an unexpired offline hit skips the network; offline with an expired entry falls
            // through to the request below.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet && !cacheService.IsExpired(uri))
            {
                return cacheService.Get<IEnumerable<AuthorProfile>>(uri);
            }

            IEnumerable<AuthorProfile> author = await webRequestProvider.GetAsync<IEnumerable<AuthorProfile>>(uri).ConfigureAwait(false);

            cacheService.Add<IEnumerable<AuthorProfile>>(uri, author, TimeSpan.FromDays(AuthorProfileCacheDurationInDays));

            return author;
        }

        /// <summary>
        /// Shared by both GetAllAuthorsAsync overloads; each full URI, query included, is its own
        /// cache key, so page 2 of size 20, page 0 of size 40 and the unpaged list are three
        /// separate entries.
        /// </summary>
        async Task<IEnumerable<AuthorProfile>> GetAuthors(string uri)
        {
            // Offline with an expired entry, this still proceeds to the web request instead of
            // returning null.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet && !cacheService.IsExpired(uri))
            {
                return cacheService.Get<IEnumerable<AuthorProfile>>(uri);
            }

            IEnumerable<AuthorProfile> authors = await webRequestProvider.GetAsync<IEnumerable<AuthorProfile>>(uri).ConfigureAwait(false);

            cacheService.Add<IEnumerable<AuthorProfile>>(uri, authors, TimeSpan.FromDays(AuthorProfileCacheDurationInDays));

            return authors;
        }
    }
}
