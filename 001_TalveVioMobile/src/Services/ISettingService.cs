/*
 * Key-value app settings, with typed properties for endpoints, tokens, and reader and download
 * preferences, plus a string indexer and ClearAll to wipe everything. IdentityEndPoint is the base
 * the account services combine with their relative paths.
 */
namespace TalveVio.Mobile.Services
{
    public interface ISettingService
    {
        object this[string key] { get; set; }

        long AudioBookAutoDownloadSizeLimit { get; set; }

        float AudioBookNarrationSpeed { get; set; }

        string AuthAccessToken { get; set; }

        string AuthRefreshToken { get; set; }

        string AzureStorageAccountToken { get; set; }

        string AzureStorageContainerName { get; set; }

        string BookShelfEndPoint { get; set; }

        string BookStoreEndPoint { get; set; }

        string CheckoutEndPoint { get; set; }

        string CurrentUserFullName { get; set; }

        long EBookAutoDownloadSizeLimit { get; set; }

        string GeneralContactUsEmail { get; set; }

        string HelpPageUrl { get; set; }

        string IdentityEndPoint { get; set; }

        /// <summary>
        /// Read-only here, unlike the other typed properties.
        /// </summary>
        string PaymentClientToken { get; }

        int ReaderFontSize { get; set; }

        string TermsOfServiceUrl { get; set; }

        string UserSessionTraceId { get; set; }

        void ClearAll();
    }
}
