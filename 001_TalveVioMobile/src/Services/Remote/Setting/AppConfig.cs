using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalveVio.Mobile.Utilities;

namespace TalveVio.Mobile.Services.Remote.Setting
{
    /// <summary>
    /// The settings the server hands the app at start, such as the auto-download size limits and
    /// the book file container, as key and value pairs.
    /// </summary>
    public class AppConfig : IAppConfig
    {
        private const string AppConfigApiUrl = "ws/app-config";
        private const uint AppConfigCacheDurationInDays = 1;

        private readonly ICacheService cacheService;
        private readonly ISettingService settingService;
        private readonly IWebRequestProvider webRequestProvider;

        public AppConfig(ICacheService cacheService, ISettingService settingService, IWebRequestProvider webRequestProvider)
        {
            this.cacheService = cacheService;
            this.settingService = settingService;
            this.webRequestProvider = webRequestProvider;
        }

        /// <summary>
        /// With useCache, a config fetched within the last day is returned without a request.
        /// </summary>
        public async Task<List<KeyValuePair<string, string>>> GetConfigAsync(bool useCache)
        {
            var uri = UriHelper.CombineUri(settingService.BookStoreEndPoint, AppConfigApiUrl);

            if (useCache && !cacheService.IsExpired(uri))
            {
                return cacheService.Get<List<KeyValuePair<string, string>>>(uri);
            }

            var config = await webRequestProvider.GetAsync<List<KeyValuePair<string, string>>>(uri).ConfigureAwait(false);
            cacheService.Add(uri, config, TimeSpan.FromDays(AppConfigCacheDurationInDays));

            return config;
        }
    }
}
