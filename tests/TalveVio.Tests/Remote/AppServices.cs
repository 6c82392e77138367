using System;
using System.Threading.Tasks;
using TalveVio.DownloaderPlugin;
using TalveVio.Mobile.Core;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Services;
using TalveVio.Mobile.Services.Remote;
using TalveVio.Mobile.Services.Remote.Account;
using TalveVio.Mobile.Services.Remote.Payment;
using TalveVio.Mobile.Services.Remote.Setting;
using Xunit;

namespace TalveVio.Tests.Remote
{
    /// <summary>
    /// The app's services joined as ServiceRegistry joins them, starting signed out with an empty
    /// cache, so no earlier test's tokens or cached answers carry over.
    /// </summary>
    internal class AppServices
    {
        public AppServices()
        {
            var crashReporting = new CrashReportingService();
            Web = new WebRequestProvider(Settings, () => Authentication);
            Authentication = new AuthenticationService(Settings, Web, crashReporting, new AnalyticsService(), new TestDeviceInfo());
            AuthorProfiles = new AuthorProfileService(Cache, Settings, Web);
            BookShelf = new BookShelfService(Web, Settings);
            BookStore = new BookStoreService(Cache, Web, Settings);
            Braintree = new BraintreeBookPurchaseService(Web, Settings);
            BraintreePayments = new BraintreePaymentService(Settings, Web);
            ChangePassword = new ChangePasswordService(Settings, Web);
            Checkout = new StripeCheckoutService(Settings, Web);
            AfroBirr = new AfroBirrCheckoutService(Settings, Web);
            EbookStream = new EbookStreamService(Cache, Web, Settings);
            EpubLoader = new EpubLoaderService(Cache);
            AudioBookLoader = new AudioBookLoaderService(crashReporting, Cache);
            ReadingProgress = new ReadingProgressService(Settings, Web);
            BookRating = new BookRatingService(Settings, Web, Cache);
            RemoteFiles = new AzureBlobStorageService(Settings, Web);
            SignUp = new SignUpService(Settings, Web);
            ForgotPassword = new ForgotPasswordService(Settings, Web);
            OtpSignup = new OtpSignupService(Settings, Web);
            OtpLogin = new OtpLoginService(Settings, Web);
            Search = new SearchService(Cache, Settings, Web);
            LocalCache = new LocalCacheService(Cache);
            UserProfile = new UserProfileService(Settings, Web);
            AppConfig = new AppConfig(Cache, Settings, Web);
            Account = new AccountService(Settings, Web);

            Authentication.InvalidateAuthToken();
            Cache.ClearAll();
        }

        public SettingService Settings { get; } = new SettingService();
        public CacheService Cache { get; } = new CacheService();
        public WebRequestProvider Web { get; }
        public AuthenticationService Authentication { get; }
        public AuthorProfileService AuthorProfiles { get; }
        public BookShelfService BookShelf { get; }
        public BookStoreService BookStore { get; }
        public BraintreeBookPurchaseService Braintree { get; }
        public BraintreePaymentService BraintreePayments { get; }
        public ChangePasswordService ChangePassword { get; }
        public StripeCheckoutService Checkout { get; }
        public AfroBirrCheckoutService AfroBirr { get; }
        public EbookStreamService EbookStream { get; }
        public EpubLoaderService EpubLoader { get; }
        public AudioBookLoaderService AudioBookLoader { get; }
        public ReadingProgressService ReadingProgress { get; }
        public BookRatingService BookRating { get; }
        public AzureBlobStorageService RemoteFiles { get; }
        public SignUpService SignUp { get; }
        public ForgotPasswordService ForgotPassword { get; }
        public OtpSignupService OtpSignup { get; }
        public OtpLoginService OtpLogin { get; }
        public SearchService Search { get; }
        public LocalCacheService LocalCache { get; }
        public UserProfileService UserProfile { get; }
        public AppConfig AppConfig { get; }
        public AccountService Account { get; }

        /// <summary>
        /// Signs up a new account by email and signs it in; gives its email.
        /// </summary>
        public async Task<string> NewSignedInUserAsync(string password = "Passw0rd-1")
        {
            var email = $"user-{Guid.NewGuid():N}@talvevio.test";
            Assert.Equal(SignUpResponse.Succeeded, await SignUp.SignUpUserAsync("Test User", email, password));
            Assert.True((await Authentication.LoginAsync(email, password)).Succeeded);
            return email;
        }

        /// <summary>
        /// Applies the server's config as App.InitializeAppSettingsAsync does.
        /// </summary>
        public async Task ApplyAppConfigAsync()
        {
            var config = await AppConfig.GetConfigAsync(false);
            Settings.EBookAutoDownloadSizeLimit = long.Parse(config.Find(x => x.Key == "EBookAutoDownloadSizeLimit").Value);
            Settings.AudioBookAutoDownloadSizeLimit = long.Parse(config.Find(x => x.Key == "AudioBookAutoDownloadSizeLimit").Value);
            Settings.AzureStorageAccountToken = string.Empty;
            Settings.AzureStorageContainerName = config.Find(x => x.Key == "BookFileContainerName").Value;
        }

        /// <summary>
        /// Downloads a shelf book's file as the shelf does: a link from the file storage service,
        /// then the download manager into the downloads folder. Gives the local path.
        /// </summary>
        public async Task<string> DownloadAsync(BookShelfItem book)
        {
            var url = await RemoteFiles.GetEbookFileDownloadUriAsync(book.BookFileUri);
            var path = LocalCache.GetLocalFilePathById(book.Id, book.BookType);
            var done = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            EventHandler<DownloadCompletedEventArgs> completed = (sender, e) => { if (e.Identifier == book.Id) done.TrySetResult(null); };
            EventHandler<DownloadErrorEventArgs> failed = (sender, e) => { if (e.Identifier == book.Id) done.TrySetResult(e.ErrorText); };
            var downloads = CrossDownloadManager.Current;
            downloads.DownloadCompletedEvent += completed;
            downloads.DownloadErrorEvent += failed;
            try
            {
                downloads.Start(downloads.CreateDownloadFileTask(book.Id, url, path), true);
                var finished = await Task.WhenAny(done.Task, Task.Delay(TimeSpan.FromSeconds(30)));
                Assert.True(finished == done.Task, "the download finished");
                Assert.Null(done.Task.Result);
            }
            finally
            {
                downloads.DownloadCompletedEvent -= completed;
                downloads.DownloadErrorEvent -= failed;
            }
            return path;
        }

        private class TestDeviceInfo : IDeviceInfoService
        {
            public string DeviceID => "test-device-1";
        }
    }
}
