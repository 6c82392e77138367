/*
 * Reads and saves reading progress against the book shelf endpoint, without caching or
 * connectivity checks, and declares two section data shapes. FetchAllReadingProgressAsync GETs the
 * full list of ReadingProgress records, and SaveProgressAsync POSTs one record and returns the
 * server's boolean reply. SectionMeta and Section both describe a start, length and file path, and
 * both swallow deserialization errors member by member.
 */
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalveVio.Mobile.Services.Remote
{
    class ReadingProgressService : IReadingProgressService
    {
        const string GetReadingPgressesApi = "/ws/shelf/reading-progresses/";
        const string SaveReadingProgressApi = "/ws/shelf/track-progress";

        readonly ISettingService settingService;
        readonly IWebRequestProvider webRequestProvider;

        public ReadingProgressService(ISettingService settingService, IWebRequestProvider webRequestProvider)
        {
            this.settingService = settingService;
            this.webRequestProvider = webRequestProvider;
        }
        public async Task<IEnumerable<ReadingProgress>> FetchAllReadingProgressAsync()
        {
            // Uses settingService.BookShelfEndPoint; both paths here start with a slash, unlike
            // the relative paths of the book store services.
            string uri = UriHelper.CombineUri(settingService.BookShelfEndPoint, GetReadingPgressesApi);

            return await webRequestProvider.GetAsync<IEnumerable<ReadingProgress>>(uri).ConfigureAwait(false);
        }

        public async Task<bool> SaveProgressAsync(ReadingProgress progress)
        {
            string uri = UriHelper.CombineUri(settingService.BookShelfEndPoint, SaveReadingProgressApi);

            // The boolean is whatever the server's JSON reply deserializes to; this method adds no
            // check of its own.
            return await webRequestProvider.PostAsync<ReadingProgress, bool>(uri, progress).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Has no JsonProperty attributes, so Newtonsoft.Json matches its properties by name,
    /// case-insensitively; Section maps the same three JSON fields but reads startLength into
    /// CharacterCountStart.
    /// </summary>
    public class SectionMeta
    {
        public int StartLength { get; set; }
        public int Length { get; set; }
        public string FilePath { get; set; }

        [Newtonsoft.Json.Serialization.OnError]
        internal void OnError(
           System.Runtime.Serialization.StreamingContext context,
           Newtonsoft.Json.Serialization.ErrorContext errorContext)
        {
            // All we need to do here is set Handled. Without this, the deserializer throws.
            errorContext.Handled = true;
        }

    }

    public class Section
    {
        [Newtonsoft.Json.JsonProperty("startLength")]
        public int CharacterCountStart { get; set; }
        [Newtonsoft.Json.JsonProperty("filePath")]
        public string FilePath { get; set; }
        [Newtonsoft.Json.JsonProperty("length")]
        public int Length { get; set; }
        [Newtonsoft.Json.Serialization.OnError]
        internal void OnError(
            System.Runtime.Serialization.StreamingContext context,
            Newtonsoft.Json.Serialization.ErrorContext errorContext)
        {
            // All we need to do here is set Handled. Without this, the deserializer throws.
            errorContext.Handled = true;
        }
    }
}
