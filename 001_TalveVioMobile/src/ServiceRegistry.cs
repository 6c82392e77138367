/*
 * Wires the app's dependency-injection container by mapping service interfaces to their
 * implementations, adding objects supplied by the platform, and registering several view models.
 * Most entries are singletons, so each type resolves to one shared instance that the container
 * builds on first request. Platform services are looked up through Xamarin.Forms DependencyService
 * while this method runs. The download manager is instead obtained through a factory delegate.
 */
using TalveVio.DownloaderPlugin;
using TalveVio.Mobile.Core;
using TalveVio.Mobile.Services;
using TalveVio.Mobile.Services.EventMetrics;
using TalveVio.Mobile.Services.Remote;
using TalveVio.Mobile.Services.Remote.Account;
using TalveVio.Mobile.Services.Remote.Payment;
using TalveVio.Mobile.Services.Remote.Setting;
using TalveVio.Mobile.ViewModels;
using Acr.UserDialogs;
using Prism.Ioc;

namespace TalveVio.Mobile
{
   internal static class ServiceRegistry
    {
        /// <summary>
        /// Extension method that returns the registry it was given, so the caller can chain more
        /// registrations after it.
        /// </summary>
        public static IContainerRegistry RegisterServices(this IContainerRegistry containerRegistry)
        {
            // A singleton registration only records the mapping. The container builds the object,
            // and the constructor dependencies it resolves, when the type is first requested. The
            // order of these lines therefore does not matter, as long as every dependency is
            // registered before resolution.
            containerRegistry.RegisterSingleton<IEventMetricLogger, EventMetricLogger>();
            
            //Services
            containerRegistry.RegisterSingleton<IBookShelfLocalStoreFactory, BookShelfLocalStoreFactory>();
            containerRegistry.RegisterSingleton<IAudioBookLoaderService, AudioBookLoaderService>();

            containerRegistry.RegisterSingleton<IAuthenticationService, AuthenticationService>();
            containerRegistry.RegisterSingleton<IAuthorProfileService, AuthorProfileService>();
            containerRegistry.RegisterSingleton<IBookShelfService, BookShelfService>();
            containerRegistry.RegisterSingleton<IBookStoreService, BookStoreService>();
            containerRegistry.RegisterSingleton<IBraintreeBookPurchaseService, BraintreeBookPurchaseService>();
            containerRegistry.RegisterSingleton<IChangePasswordService, ChangePasswordService>();
            containerRegistry.RegisterSingleton<IForgotPasswordService, ForgotPasswordService>();
            // Consumers depend only on ICheckoutService, so changing the implementation named here
            // changes checkout for every one of them.
            containerRegistry.RegisterSingleton<ICheckoutService, StripeCheckoutService>();
            containerRegistry.RegisterSingleton<IAfroBirrCheckoutService, AfroBirrCheckoutService>();
            containerRegistry.RegisterSingleton<IEBookShelfRepositoryService, EBookShelfRepositoryService>();
            containerRegistry.RegisterSingleton<IEbookStreamService, EbookStreamService>();
            containerRegistry.RegisterSingleton<IEpubLoaderService, EpubLoaderService>();
            containerRegistry.RegisterSingleton<ICrashReportingService, CrashReportingService>();
            containerRegistry.RegisterSingleton<IAnalyticsService, AnalyticsService>();
            containerRegistry.RegisterSingleton<IReadingProgressService, ReadingProgressService>();
            containerRegistry.RegisterSingleton<IBookRatingService, BookRatingService>();
            // Remote file storage is backed by the Azure Blob Storage implementation.
            containerRegistry.RegisterSingleton<IRemoteFileStorageService, AzureBlobStorageService>();
            containerRegistry.RegisterSingleton<ISettingService, SettingService>();
            containerRegistry.RegisterSingleton<ISignUpService, SignUpService>();
            containerRegistry.RegisterSingleton<IOtpSignupService, OtpSignupService>();
            containerRegistry.RegisterSingleton<IOtpLoginService, OtpLoginService>();
            containerRegistry.RegisterSingleton<ISearchService, SearchService>();
            
            // A second block of shared infrastructure services, registered the same way as those
            // above.
            containerRegistry.RegisterSingleton<IWebRequestProvider, WebRequestProvider>();
            containerRegistry.RegisterSingleton<IBraintreePaymentService, BraintreePaymentService>();
            containerRegistry.RegisterSingleton<ILocalCacheService, LocalCacheService>();
            containerRegistry.RegisterSingleton<IUserProfileService, UserProfileService>();
            containerRegistry.RegisterSingleton<ICacheService, CacheService>();
            containerRegistry.RegisterSingleton<IAppConfig, AppConfig>();
            containerRegistry.RegisterSingleton<IAccountService, AccountService>();
            

            
            // RegisterInstance stores an object that already exists. UserDialogs.Instance is read
            // once, now, and that object is handed to every consumer.
            containerRegistry.RegisterInstance<IUserDialogs>(UserDialogs.Instance);
            // DependencyService.Get runs immediately, so the platform implementation must already
            // be registered with DependencyService before this method is called. Whatever Get
            // returns at this moment is what every consumer receives.
            containerRegistry.RegisterInstance<IDeviceInfoService>(Xamarin.Forms.DependencyService.Get<IDeviceInfoService>());
            containerRegistry.RegisterInstance<IFullScreenUI>(Xamarin.Forms.DependencyService.Get<IFullScreenUI>());
            containerRegistry.RegisterInstance<IStatusBarThemeChangeService>(Xamarin.Forms.DependencyService.Get<IStatusBarThemeChangeService>());

            containerRegistry.RegisterInstance<IExternalAppService>(Xamarin.Forms.DependencyService.Get<IExternalAppService>());


            // The lambda defers reading CrossDownloadManager.Current until the first resolution,
            // unlike the RegisterInstance lines above, which read their values during
            // registration.
            containerRegistry.RegisterSingleton<IDownloadManager>(()=> CrossDownloadManager.Current);

           
            // Registered as singletons, so every resolution returns the same view model and its
            // state persists between uses.
            containerRegistry.RegisterSingleton<ShelfViewModel>();
            containerRegistry.RegisterSingleton<BookStoreViewModel>();
            containerRegistry.RegisterSingleton<RootViewModel>();

            containerRegistry.RegisterSingleton<MiniPlayerViewModel>();

            containerRegistry.RegisterSingleton<RootViewModel>();

            // Returns the registry for chaining.
            return containerRegistry;
        }

    }
}
