/*
 * Bootstraps the Prism application. Prism calls these overrides: RegisterTypes registers routes
 * and services, ConfigureViewModelLocator pairs views with view models, and OnInitialized loads
 * XAML and picks the first page. OnInitialized also starts a background task that creates local
 * folders, copies remote settings into the setting service, stores a new session id, empties the
 * temp folder and subscribes to app-wide messages. OnStart, OnResume and OnSleep keep status bar
 * colours in step with the system theme and broadcast resume events.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using TalveVio.Mobile.Core;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Services;
using TalveVio.Mobile.ViewModels;
using TalveVio.Mobile.Views;
using TalveVio.Mobile.Views.Popups;
using MediaManager;
using MediaManager.Library;
using Prism;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Mvvm;
using Rg.Plugins.Popup.Services;
using Syncfusion.Licensing;
using Xamarin.Essentials;
using Xamarin.Forms;
using VersionTrackingEssentials = Xamarin.Essentials.VersionTracking;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;

namespace TalveVio.Mobile
{
    public partial class App : PrismApplication
    {
        public App(IPlatformInitializer initializer)
            : base(initializer)
        {
            Sharpnado.Tabs.Initializer.Initialize(false, false);
            Sharpnado.MaterialFrame.Initializer.Initialize(false, true);
            // VersionTracking.Track records the current version and build, so Xamarin.Essentials
            // can later report first launches and earlier versions.
            VersionTrackingEssentials.Track();
        }

        protected override void ConfigureViewModelLocator()
        {
            base.ConfigureViewModelLocator();

            // Maps a view to its view model by convention, e.g. "TalveVio.Mobile.Views.HomeView"
            // becomes "TalveVio.Mobile.ViewModels.HomeViewModel" in the view's assembly.
            // Type.GetType returns null when no such type exists.
            ViewModelLocationProvider.SetDefaultViewTypeToViewModelTypeResolver((viewType) =>
            {
                var viewName = viewType.FullName.Replace(".Views.", ".ViewModels.");
                var viewAssemblyName = viewType.GetTypeInfo().Assembly.FullName;
                var viewModelName = $"{viewName}Model, {viewAssemblyName}";
                return Type.GetType(viewModelName);
            });
        }

        protected override void OnInitialized()
        {
            InitializeComponent();

            // The startup work runs on a thread-pool thread, so the navigation below starts at
            // once and pages may load before the folders, remote settings or session id are ready.
            // Inside the task the steps run in order: the folders exist before
            // CleanTempDirectoryAsync touches the temp folder, and the messaging subscriptions
            // come last.
            Task.Run(async () =>
            {
                InitSyncfusionLicense();
                InitializeApplicationFolders();

                await InitializeAppSettingsAsync();

                CreateUserSessionId();

                await CleanTempDirectoryAsync();

                SubscribeToAppWideEvents();
            });

            // The first page depends on a stored currency. A null, empty, whitespace or non-string
            // value leads to RequiredSettingsView, and anything else leads to Root. The leading
            // slash makes each URI absolute, so the navigation stack is replaced by a
            // NavigationPage hosting that page.
            var settingService = new SettingService();
            var currency = settingService["currency"] as string;

            if (string.IsNullOrWhiteSpace(currency))
            {
                NavigationService.NavigateAsync("/NavigationPage/RequiredSettingsView");
            }
            else
            {
                NavigationService.NavigateAsync("/NavigationPage/Root");
            }
        }

        /// <summary>
        /// Sends AppResumed with the App as sender, reapplies the status bar colours and subscribes
        /// to theme changes; OnSleep removes that handler again while the app is in the background.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            MessagingCenter.Send(this, MessengerKeys.AppResumed);

            SetStatusBarColor();

            RequestedThemeChanged += App_RequestedThemeChanged;
        }

        protected override void OnSleep()
        {
            base.OnSleep();

            RequestedThemeChanged -= App_RequestedThemeChanged;
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Both platform keys are concatenated into one string and passed to AppCenter.Start
            // together with the Analytics and Crashes services.
            AppCenter.Start($"{GlobalSetting.AppCenteriOsKey}" +
                            $"{GlobalSetting.AppCenterAndroidKey}", typeof(Analytics), typeof(Crashes));

            // Calling OnResume here gives a first launch the same status bar setup, theme
            // subscription and AppResumed message as a later resume.
            OnResume();
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterNavigationRoutes();
            ServiceRegistry.RegisterServices(containerRegistry);
        }

        private void App_RequestedThemeChanged(object sender, AppThemeChangedEventArgs e)
        {
            SetStatusBarColor();
        }

        private async Task CleanTempDirectoryAsync()
        {
            var localCacheSvc = Container.Resolve<ILocalCacheService>();

            await localCacheSvc.CleanLocalTempDirectory();
        }

        /// <summary>
        /// Called once per OnInitialized, so each launch stores a new GUID string as
        /// UserSessionTraceId.
        /// </summary>
        private void CreateUserSessionId()
        {
            var settingService = new SettingService();
            settingService.UserSessionTraceId = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Each folder lies under LocalApplicationData and is created only when it is missing;
        /// Directory.CreateDirectory also creates any missing parent folders.
        /// </summary>
        private void InitializeApplicationFolders()
        {
            if (!Directory.Exists(GlobalSetting.Instance.LocalDownloadsFolder))
            {
                Directory.CreateDirectory(GlobalSetting.Instance.LocalDownloadsFolder);
            }

            if (!Directory.Exists(GlobalSetting.Instance.LocalDbsFolder))
            {
                Directory.CreateDirectory(GlobalSetting.Instance.LocalDbsFolder);
            }

            if (!Directory.Exists(GlobalSetting.Instance.LocalImagesCacheFolder))
            {
                Directory.CreateDirectory(GlobalSetting.Instance.LocalImagesCacheFolder);
            }

            if (!Directory.Exists(GlobalSetting.Instance.LocalStreamCacheFolder))
            {
                Directory.CreateDirectory(GlobalSetting.Instance.LocalStreamCacheFolder);
            }

            if (!Directory.Exists(GlobalSetting.Instance.LocalTempFilesFolder))
            {
                Directory.CreateDirectory(GlobalSetting.Instance.LocalTempFilesFolder);
            }
        }

        /// <summary>
        /// Copies selected remote configuration keys into the setting service. A size-limit value
        /// that is null leaves the current limit unchanged. A value that long.Parse rejects throws,
        /// which skips every later assignment. Any exception is reported through
        /// ICrashReportingService rather than passed on to the startup task.
        /// </summary>
        private async Task InitializeAppSettingsAsync()
        {
            try
            {
                var appConfig = Container.Resolve<Services.Remote.Setting.IAppConfig>();
                var settingService = Container.Resolve<Services.ISettingService>();

                if (appConfig != null)
                {
                    var settings = await appConfig.GetConfigAsync(false).ConfigureAwait(false);

                    if (settings != null)
                    {
                        var eBookSizeLimit = settings.Find(x => x.Key == "EBookAutoDownloadSizeLimit").Value;
                        if (eBookSizeLimit != null)
                        {
                            settingService.EBookAutoDownloadSizeLimit = long.Parse(eBookSizeLimit);
                        }

                        var audioBookSizeLimit = settings.Find(x => x.Key == "AudioBookAutoDownloadSizeLimit").Value;
                        if (audioBookSizeLimit != null)
                        {
                            settingService.AudioBookAutoDownloadSizeLimit = long.Parse(audioBookSizeLimit);
                        }

                        settingService.AzureStorageAccountToken = string.Empty;

                        settingService.AzureStorageContainerName = settings.Find(x => x.Key == "BookFileContainerName").Value;
                    }
                }
            }
            catch (Exception ex)
            {
                var reportingService = Container.Resolve<ICrashReportingService>();
                await reportingService.TrackErrorAsync(ex);
            }
        }

        private void InitSyncfusionLicense()
        {
            SyncfusionLicenseProvider.RegisterLicense(GlobalSetting.SyncFusionLicenseKey);
        }

        /// <summary>
        /// The NavigationPage is read before the switch to the main thread. When MainPage is not a
        /// NavigationPage it is null, and only the status bar is recoloured. The Dark theme uses
        /// AppTabBackgroundDark, any other theme uses AppTabBackground, and the bar text is white
        /// in both cases.
        /// </summary>
        private void SetStatusBarColor()
        {
            var nav = Application.Current.MainPage as NavigationPage;

            var themeService = Container.Resolve<IStatusBarThemeChangeService>();
            Device.BeginInvokeOnMainThread(() =>
            {
                if (PrismApplicationBase.Current.RequestedTheme == OSAppTheme.Dark)
                {
                    Resources.TryGetValue("AppTabBackgroundDark", out var _color);

                    themeService.SetStatusBarColor((Color)_color);

                    if (nav != null)
                    {
                        nav.BarBackgroundColor = (Color)_color;
                        nav.BarTextColor = Color.White;
                    }
                    
                }
                else
                {
                    Resources.TryGetValue("AppTabBackground", out var _color);

                    themeService.SetStatusBarColor((Color)_color);

                    if (nav != null)
                    {
                        nav.BarBackgroundColor = (Color)_color;
                        nav.BarTextColor = Color.White;
                    }

                }
            });
        }

        

        private void SubscribeToAppWideEvents()
        {
            // When the ebook reader announces navigation, audio playback is stopped and the media
            // queue emptied so no audio continues behind the reader. Only messages sent by an
            // EbookReaderViewModel with a BookShelfItem reach this handler.
            MessagingCenter.Subscribe<EbookReaderViewModel, BookShelfItem>(this, MessengerKeys.NavigatedToEBook, async (sender, args) =>
            {
                await CrossMediaManager.Current.Stop();
                CrossMediaManager.Current.Queue.Clear();
            });

            MessagingCenter.Subscribe<AudioBookPlayerViewModel, BookShelfItem>(this, MessengerKeys.NavigatedToAudioBook, async (sender, args) =>
            {
            });
        }
    }
}
