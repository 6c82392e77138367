/*
 * Keeps the app's settings on the device. Ordinary values go to Preferences with a default per
 * key, while the auth tokens, the storage values, the user's full name and the payment token go
 * through SecureStorage. Secure reads and writes fall back to Preferences when SecureStorage
 * throws. The public properties are synchronous, so each secure access blocks until its async call
 * ends. ClearAll wipes both stores.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace TalveVio.Mobile.Services
{
    public class SettingService : ISettingService
    {
        public const string AudioBookAutoDownloadSizeLimitKey = "AudioBookAutoDownloadSizeLimitKey";
        private const string AuthAccessTokenKey = "auth_access_token";
        private const string AuthRefreshTokenKey = "auth_refresh_token";
        private const string AzureStorageContainerKey = "azure_storage_container";
        private const string AzureStorageTokenKey = "azure_storage_account";
        private const string BookShelfEndPoinKey = "bookshelf_endpoint";
        private const string BookStoreEndPoinKey = "bookstore_endpoint";
        private const string CheckoutEndPoinKey = "checkout_endpoint";
        private const string CurrentUserFullNameKey = "current_user_full_name";
        private const string EBookAutoDownloadSizeLimitKey = "EBookAutoDownloadSizeLimitKey";
        private const string GeneralContactUsEmailKey = "General_Contact_Us_Email_address";
        private const string HelpPageUrlKey = "HelpPageUrl";
        private const string IdentityEndPointKey = "identity_endPoint";
        private const string NarrationSpeedKey = "audiobook_narration_speed";
        private const string PaymentClientTokenKey = "braintree_payment_clinet_token";
        private const string ReaderFontSizeKey = "reader_font_size";
        private const string TermsOfServiceUrlKey = "TermsOfServiceUrl";
        private const string TraceIdKey = "User_Session_Trace_Id";

        /// <summary>
        /// These defaults are taken when the service is constructed, so the endpoint defaults
        /// reflect GlobalSetting at that moment. The empty defaults are what the secure getters
        /// return for keys never stored.
        /// </summary>
        private readonly string AuthTokenDefault = string.Empty;
        private readonly string AzureStorageContainerDefault = string.Empty;
        private readonly string AzureStorageKeyDefault = string.Empty;
        private readonly string BookShelfEndPointDefault = GlobalSetting.Instance.BaseBookShelfEndPoint;
        private readonly string BookStoreEndPointDefault = GlobalSetting.Instance.BaseBookStoreEndPoint;
        private readonly string CheckoutEndPointDefault = GlobalSetting.Instance.BaseBookStoreEndPoint;
        private readonly string DefaultPaymentClientToken = string.Empty; 
        private readonly string GeneralContactUsEmailKeyDefault = "support@books.example";
        private readonly string HelpPageUrlKeyDefault = "https://books.example/faq";
        private readonly string IdentityEndPointDefault = GlobalSetting.Instance.BaseIdentityEndPoint;
        private readonly string TermsOfServiceUrlDefault = "https://books.example/terms";

        /// <summary>
        /// Untyped access by key: a value is stored as its ToString text, so setting 5 reads back
        /// "5" and never the original type. An unknown key reads as null.
        /// </summary>
        public object this[string key]
        {
            get => Preferences.Get(key, null);
            set => Preferences.Set(key, value?.ToString());
        }

        public long AudioBookAutoDownloadSizeLimit
        {
            get => Preferences.Get(AudioBookAutoDownloadSizeLimitKey, GlobalSetting.DefaultEBookAutoDownloadSizeLimit);
            set => Preferences.Set(AudioBookAutoDownloadSizeLimitKey, value);
        }

        public float AudioBookNarrationSpeed
        {
            // Reads 1f until a speed has been stored.
            get => Preferences.Get(NarrationSpeedKey, 1f);
            set => Preferences.Set(NarrationSpeedKey, value);
        }

        public string AuthAccessToken
        {
            // The getter waits synchronously for the secure-storage read to finish, and the setter
            // for the write, so a read straight after a set returns the new value.
            get => TryGetFromSecureStorage(AuthAccessTokenKey, AuthTokenDefault).Result;
            set => TrySetToSecureStorage(AuthAccessTokenKey, value).Wait();
        }

        public string AuthRefreshToken
        {
            get => TryGetFromSecureStorage(AuthRefreshTokenKey, AuthTokenDefault).Result;
            set => TrySetToSecureStorage(AuthRefreshTokenKey, value).Wait();
        }

        public string AzureStorageAccountToken
        {
            get => TryGetFromSecureStorage(AzureStorageContainerKey, AzureStorageKeyDefault).Result;
            set => TrySetToSecureStorage(AzureStorageContainerKey, value).Wait();
        }

        public string AzureStorageContainerName
        {
            get => TryGetFromSecureStorage(AzureStorageTokenKey, AzureStorageContainerDefault).Result;
            set => TrySetToSecureStorage(AzureStorageTokenKey, value).Wait();
        }

        public string BookShelfEndPoint
        {
            // Each endpoint returns its stored value when present and otherwise the default
            // captured at construction.
            get => Preferences.Get(BookShelfEndPoinKey, BookShelfEndPointDefault);
            set => Preferences.Set(BookShelfEndPoinKey, value);
        }

        public string BookStoreEndPoint
        {
            get => Preferences.Get(BookStoreEndPoinKey, BookStoreEndPointDefault);
            set => Preferences.Set(BookStoreEndPoinKey, value);
        }

        public string CheckoutEndPoint
        {
            get => Preferences.Get(CheckoutEndPoinKey, CheckoutEndPointDefault);
            set => Preferences.Set(CheckoutEndPoinKey, value);
        }

        public string CurrentUserFullName
        {
            get => TryGetFromSecureStorage(CurrentUserFullNameKey, "").Result;
            set => TrySetToSecureStorage(CurrentUserFullNameKey, value).Wait();
        }

        public long EBookAutoDownloadSizeLimit
        {
            get => Preferences.Get(EBookAutoDownloadSizeLimitKey, GlobalSetting.DefaultEBookAutoDownloadSizeLimit);
            set => Preferences.Set(EBookAutoDownloadSizeLimitKey, value);
        }

        public string GeneralContactUsEmail
        {
            get => Preferences.Get(GeneralContactUsEmailKey, GeneralContactUsEmailKeyDefault);
            set => Preferences.Set(GeneralContactUsEmailKey, value);
        }

        public string HelpPageUrl
        {
            get => Preferences.Get(HelpPageUrlKey, HelpPageUrlKeyDefault);
            set => Preferences.Set(HelpPageUrlKey, value);
        }

        public string IdentityEndPoint
        {
            get => Preferences.Get(IdentityEndPointKey, IdentityEndPointDefault);
            set => Preferences.Set(IdentityEndPointKey, value);
        }

        /// <summary>
        /// Has no setter, so this class only reads this key.
        /// </summary>
        public string PaymentClientToken => TryGetFromSecureStorage(PaymentClientTokenKey, DefaultPaymentClientToken).Result;

        public int ReaderFontSize
        {
            // Falls back to the app-wide default font size until a size is saved.
            get => Preferences.Get(ReaderFontSizeKey, GlobalSetting.ReaderFontSizeDefault);
            set => Preferences.Set(ReaderFontSizeKey, value);
        }

        public string TermsOfServiceUrl
        {
            get => Preferences.Get(TermsOfServiceUrlKey, TermsOfServiceUrlDefault);
            set => Preferences.Set(TermsOfServiceUrlKey, value);
        }

        public string UserSessionTraceId
        {
            // Until an id is saved, this reads the text form of Guid.Empty rather than null.
            get => Preferences.Get(TraceIdKey, "" + Guid.Empty);
            set => Preferences.Set(TraceIdKey, value);
        }

        /// <summary>
        /// Preferences are cleared first. If that throws, secure storage is not cleared and the
        /// error is swallowed, so callers cannot tell a partial clear from a full one.
        /// </summary>
        public void ClearAll()
        {
            try {
                Preferences.Clear();
                SecureStorage.RemoveAll();
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Shared by every secure getter. The key is used unchanged in both stores, so the fallback
        /// and the secure value for one setting share a name.
        /// </summary>
        private async Task<string> TryGetFromSecureStorage(string key, string defaultValue)
        {
            try {
                // A missing key (null) gives the default. Preferences is read only when the secure
                // read throws, so a value saved by the fallback is visible only while secure reads
                // keep failing. The read does not resume on the caller's thread, which the getters
                // block while they wait.
                return await SecureStorage.GetAsync(key).ConfigureAwait(false) ?? defaultValue;
            }
            catch (Exception) {
                // The fallback reads the plain store under the same key, which ClearAll's
                // Preferences.Clear also removes.
                return Preferences.Get(key, defaultValue);
            }
        }

        /// <summary>
        /// Shared by every secure setter. Storage failures are absorbed here, so a setter never
        /// passes an exception to its caller.
        /// </summary>
        private async Task TrySetToSecureStorage(string key, string value)
        {
            try {
                // Secure storage takes no null, so null is kept as empty text, which reads back as
                // the default of every key set here.
                await SecureStorage.SetAsync(key, value ?? string.Empty).ConfigureAwait(false);
            }
            catch (Exception) {
                // When the secure write throws, the value lands in plain Preferences under the
                // same key.
                Preferences.Set(key, value);
            }
        }
    }
}
