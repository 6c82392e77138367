/*
 * Fetches ebook metadata, ebook sections and ebook or audiobook samples, and each call uses the
 * same cache-aside steps. It builds the request URI and returns the cached object under that URI
 * if the entry has not expired. Otherwise it sends a GET and caches any non-null result for 30
 * days. The cache check ignores network state, so a cached entry is served even when online until
 * it expires. Metadata comes from the bookshelf endpoint and the other three from the book store
 * endpoint.
 */
using System;
using System.Threading.Tasks;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Utilities;

namespace TalveVio.Mobile.Services.Remote
{
    public class EbookStreamService : IEbookStreamService
    {
        private const string AudioBookSampleUri = "ws/store/sample/detail";
        /// <summary>
        /// Applied in every method here through TimeSpan.FromDays, so a cached response is reused
        /// for up to 30 days before a new request is made.
        /// </summary>
        private const uint BookSamplesCacheDurationInDays = 30;
        private const string EbookSampleCacheKey = "ebook_sample_cache";
        private const string EbookSampleUri = "ws/store/sample/ebook";
        private const string EbookStreamContentUri = "ws/ebook/content";
        private const string EbookStreamMetaUri = "ws/ebook/meta";
        private const string MetadataJsonCacheKey = "meta.json";
        private readonly ICacheService cacheService;
        private readonly ISettingService settingService;
        private readonly IWebRequestProvider webRequestProvider;

        public EbookStreamService(ICacheService cacheService, IWebRequestProvider webRequestPrvider, ISettingService settingService)
        {
            this.settingService = settingService;
            this.cacheService = cacheService;
            webRequestProvider = webRequestPrvider;
        }

        public async Task<EPubBookMetadata> GetEbookMetadataAsync(string bookId, string fileUri)
        {
            // The file URI is escaped because it sits inside a query value, while the book id is
            // appended as given. The whole string is the cache key, so the same book with a
            // different file gets its own entry.
            var uri = UriHelper.CombineUri(settingService.BookShelfEndPoint, EbookStreamMetaUri + "?bookId="+bookId + "&fileUri="+Uri.EscapeDataString(fileUri));

            if (!cacheService.IsExpired(uri))
            {
                return cacheService.Get<EPubBookMetadata>(uri);
            }

            var bookMetadata = await webRequestProvider.GetAsync<EPubBookMetadata>(uri).ConfigureAwait(false);
            // A null result is returned but not cached, so the next call sends the request again;
            // the other methods here do the same.
            if (bookMetadata != null)
            {
                cacheService.Add(uri, bookMetadata, TimeSpan.FromDays(BookSamplesCacheDurationInDays));
            }

            return bookMetadata;
        }

        public async Task<EpubContentElement> GetEbookSectionAsync(string bookId, string fileUri, string sectionId)
        {
            // The section id is escaped as well, so each book, file and section combination has
            // its own cache entry.
            var uri = UriHelper.CombineUri(
                settingService.BookStoreEndPoint, EbookStreamContentUri + "?bookId="+bookId + "&fileUri="+Uri.EscapeDataString(fileUri) + "&contentId="+Uri.EscapeDataString(sectionId));

            if (!cacheService.IsExpired(uri))
            {
                return cacheService.Get<EpubContentElement>(uri);
            }

            var section = await webRequestProvider.GetAsync<EpubContentElement>(uri).ConfigureAwait(false);
            if (section != null)
            {
                cacheService.Add(uri, section, TimeSpan.FromDays(BookSamplesCacheDurationInDays));
            }

            return section;
        }

        public async Task<AudioBookSampleResponse> GetSampleForAudioBookAsync(string audioBookId)
        {
            var uri = UriHelper.CombineUri(
                settingService.BookStoreEndPoint, AudioBookSampleUri + "?bookid="+audioBookId);

            if (!cacheService.IsExpired(uri))
            {
                return cacheService.Get<AudioBookSampleResponse>(uri);
            }

            var sampleResponse = await webRequestProvider.GetAsync<AudioBookSampleResponse>(uri).ConfigureAwait(false);
            if (sampleResponse != null)
            {
                cacheService.Add(uri, sampleResponse, TimeSpan.FromDays(BookSamplesCacheDurationInDays));
            }

            return sampleResponse;
        }

        public async Task<EBookSample> GetSampleForEBookAsync(string bookId)
        {
            var uri = UriHelper.CombineUri(
                settingService.BookStoreEndPoint, EbookSampleUri + "?bookId="+bookId);

            if (!cacheService.IsExpired(uri))
            {
                return cacheService.Get<EBookSample>(uri);
            }

            var eBookSample = await webRequestProvider.GetAsync<EBookSample>(uri).ConfigureAwait(false);
            if (eBookSample != null)
            {
                cacheService.Add(uri, eBookSample, TimeSpan.FromDays(BookSamplesCacheDurationInDays));
            }

            return eBookSample;
        }
    }
}
