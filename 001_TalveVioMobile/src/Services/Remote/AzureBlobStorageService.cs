using System;
using System.Threading.Tasks;
using TalveVio.Mobile.Utilities;

namespace TalveVio.Mobile.Services.Remote
{
    /// <summary>
    /// Book files sit in the blob container named by the app config. The app holds no storage
    /// token, so the shelf API hands out a short-lived signed link to a file the user owns; the
    /// downloader fetches it without headers.
    /// </summary>
    public class AzureBlobStorageService : IRemoteFileStorageService
    {
        private const string FileUriApiUrl = "ws/shelf/file-uri";

        private readonly ISettingService settingService;
        private readonly IWebRequestProvider webRequestProvider;

        public AzureBlobStorageService(ISettingService settingService, IWebRequestProvider webRequestProvider)
        {
            this.settingService = settingService;
            this.webRequestProvider = webRequestProvider;
        }

        public async Task<string> GetEbookFileDownloadUriAsync(string bookFileUri)
        {
            var uri = UriHelper.CombineUri(settingService.BookShelfEndPoint,
                $"{FileUriApiUrl}?container={settingService.AzureStorageContainerName}&fileUri={Uri.EscapeDataString(bookFileUri)}");

            return await webRequestProvider.GetAsync<string>(uri).ConfigureAwait(false);
        }
    }
}
