/*
 * Reads and saves book ratings on the bookshelf endpoint. Ratings are fetched from the server
 * whenever the device has internet access, and each result is cached for one day under the full
 * request URI. The cache is used only when the device is offline and the entry has not expired.
 * ReviewDetail is the shape of each returned rating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Utilities;
using Xamarin.Essentials;

namespace TalveVio.Mobile.Services.Remote
{
    internal class BookRatingService : IBookRatingService
    {
        private const string GetBookRatingUri = "/ws/store/book-rating";
        /// <summary>
        /// Used as TimeSpan.FromDays(1), so offline reads can reuse ratings for up to a day.
        /// </summary>
        private const byte ReviewCacheDurationInDays = 1;
        private const string SaveBookRatingUri = "/ws/book/rate";

        private readonly ICacheService cacheService;
        private readonly ISettingService settingService;
        private readonly IWebRequestProvider webRequestProvider;

        public BookRatingService(ISettingService settingService, IWebRequestProvider webRequestProvider, ICacheService cacheService)
        {
            this.settingService = settingService;
            this.webRequestProvider = webRequestProvider;
            this.cacheService = cacheService;
        }

        public async Task<IEnumerable<ReviewDetail>> GetAllRatingAsync(string id)
        {
            var uri = UriHelper.CombineUri(settingService.BookShelfEndPoint, GetBookRatingUri+"?bookId="+id);

            // When offline with an expired or missing entry, the condition fails and the request
            // is still attempted.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet && !cacheService.IsExpired(uri))
            {
                return cacheService.Get<IEnumerable<ReviewDetail>>(uri);
            }

            var bookRatingResponse = await webRequestProvider.GetAsync<BookRatingResponse>(uri).ConfigureAwait(false);

            if (bookRatingResponse != null)
            {
                cacheService.Add(uri, bookRatingResponse.Ratings, TimeSpan.FromDays(ReviewCacheDurationInDays));
                return bookRatingResponse.Ratings;
            }

            // A null response yields an empty sequence and nothing is cached.
            return Enumerable.Empty<ReviewDetail>();
        }

        public async Task<bool> SaveRatingAsync(BookRating rating)
        {
            var uri = UriHelper.CombineUri(settingService.BookShelfEndPoint, SaveBookRatingUri);

            return await webRequestProvider.PostAsync<BookRating, bool>(uri, rating).ConfigureAwait(false);
        }
    }

    internal class ReviewDetail
    {
        public DateTime CreatedDate { get; set; }

        public int Rating { get; set; }

        public string Review { get; set; }
    }
}
