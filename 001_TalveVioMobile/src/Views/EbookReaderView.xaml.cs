/*
 * Hosts an e-book reader page whose web view is driven only by named JavaScript calls queued on
 * it, with a table-of-contents menu that slides in from the left. OnAppearing subscribes to
 * view-model messages for loading content, initialising the web view, changing font size and
 * toggling the menu, and OnDisappearing removes the same subscriptions. Theme changes are
 * forwarded to the web view as a dark-mode flag. Size changes after the first one are collected
 * and sent to the web view as a single resize call after a short delay.
 */
namespace TalveVio.Mobile.Views
{
    using System;
    using System.Collections.Generic;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Xamarin.Essentials;
    using Syncfusion.XForms.TreeView;
    using TalveVio.Mobile.Core;
    using TalveVio.Mobile.Models;
    using TalveVio.Mobile.ViewModels;
    using Prism.Navigation;
    using TalveVio.Mobile.Services;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EbookReaderView : ContentPage
    {
        /// <summary>
        /// Static, so the help page opens at most once per process even if this page is created or
        /// shown again.
        /// </summary>
        static bool IsAlreadyShownReaderHelp = false;
        /// <summary>
        /// Set back to true on every OnAppearing, so the first SizeChanged after each appearance is
        /// ignored.
        /// </summary>
        bool IsResizeFirstRun = true;
        private readonly IFullScreenUI fullScreenUI;
        private readonly double mainDisplayWidth;
        readonly INavigationService navigationService;
        readonly ISettingService settingService;
        private readonly double tocMenuWidth;

        /// <summary>
        /// Holds the latest size seen by WebView_SizeChanged; each event overwrites it, so the
        /// pending timer sends the most recent size.
        /// </summary>
        int? ResizedWebViewWidth;
        int? ResizedWebViewHeight;
        /// <summary>
        /// True while a resize timer is pending, so only one timer is started per burst of size
        /// changes.
        /// </summary>
        bool ResizeProcRunning = false;

        public EbookReaderView(IFullScreenUI fullScreenUI, ISettingService settingService, INavigationService navigationService)
        {
            InitializeComponent();

            this.fullScreenUI = fullScreenUI;
            this.settingService = settingService;
            this.navigationService = navigationService;
            var dispInfo = DeviceDisplay.MainDisplayInfo;
            var density = dispInfo.Density;

            // Converts pixels to device-independent units, e.g. 1080 px at density 2.75 gives
            // about 392.7, so the menu below is about 314.2 wide.
            mainDisplayWidth = dispInfo.Width / density;
            tocMenuWidth = (mainDisplayWidth * 4.0) / 5.0;

            MenuView.WidthRequest = tocMenuWidth;
            // Starts the menu shifted left by its full width, so it begins off screen until
            // OpenMenu slides it to zero.
            MenuView.TranslationX = -1.0 * tocMenuWidth;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            fullScreenUI.EnterFullScreenUI();
            // Removed again in OnDisappearing; without that pairing each appearance would add
            // another handler.
            Application.Current.RequestedThemeChanged += Current_RequestedThemeChanged;
            IsResizeFirstRun = true;

            // The version check stays true for the whole first launch, so the static flag keeps
            // the help page from reopening every time this page appears.
            if(VersionTracking.IsFirstLaunchForCurrentVersion && !IsAlreadyShownReaderHelp)
            {
                IsAlreadyShownReaderHelp = true;
                navigationService.NavigateAsync(nameof(ReaderHelpView));
            }

            // Each subscription's sender and argument types must match its Unsubscribe call
            // exactly, or OnDisappearing will not remove it.
            MessagingCenter.Subscribe<EbookReaderViewModel, EBookSectionData>(this, "LoadContentOnReader", (sender, data) => {
                Device.BeginInvokeOnMainThread(() => {
                    webview.AddJsFunctionCallToQueue("loadHtml", new { html = data.Html, url = new List<string>(), position = data.Position, isLastPage = data.IsLastPage, marker = data.Marker });
                });
            });

            MessagingCenter.Subscribe<EbookReaderViewModel>(this, "NewChapterLoaded", (sender) => {
                Device.BeginInvokeOnMainThread(() => {
                    tocTreeView.BringIntoView(tocTreeView.SelectedItem, false, true, Syncfusion.XForms.TreeView.ScrollToPosition.Center);
                });
            });

            MessagingCenter.Subscribe<EbookReaderViewModel>(this, "ContentLoadingCompleted", (sender) => {
                Device.BeginInvokeOnMainThread(() => {
                    // Initialises the web view with its current rendered size, truncated to whole
                    // units.
                    InitWebView((int)webview.Width, (int)webview.Height);
                });
            });

            // Subscribed on ViewModelBase, so any view model of that type can open (true) or close
            // (false) the menu.
            MessagingCenter.Subscribe<ViewModelBase, bool>(this, "ToggleBookReaderToC", (sender, args) => {
                Device.BeginInvokeOnMainThread(() => {
                    ToggleMenu(args);
                });
            });

            MessagingCenter.Subscribe<ViewModelBase, int>(this, "UpdateFontSize", (sender, size) =>
            {
                Device.BeginInvokeOnMainThread(() => {
                    webview.AddJsFunctionCallToQueue("changeFontSize", new { size });
                });
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Unsubscribe<EbookReaderViewModel, EBookSectionData>(this, "LoadContentOnReader");
            MessagingCenter.Unsubscribe<EbookReaderViewModel>(this, "NewChapterLoaded");
            MessagingCenter.Unsubscribe<ViewModelBase, bool>(this, "ToggleBookReaderToC");
            MessagingCenter.Unsubscribe<EbookReaderViewModel>(this, "ContentLoadingCompleted");
            MessagingCenter.Unsubscribe<ViewModelBase, int>(this, "UpdateFontSize");

            Application.Current.RequestedThemeChanged -= Current_RequestedThemeChanged;
            fullScreenUI.ExitFullScreenUI();
        }

        void CloseMenu()
        {
            // Both open and close use the animation name "anim", and they run for 300 ms, updating
            // every 16 ms.
            MenuView.Animate("anim", input => MenuView.TranslationX = input, 0, -1.0 * tocMenuWidth, 16, 300, Easing.CubicInOut);
            MenuGrid.IsVisible = false;
        }

        void Current_RequestedThemeChanged(object sender, AppThemeChangedEventArgs e)
        {
            var currentTheme = Application.Current.RequestedTheme;

            Device.BeginInvokeOnMainThread(() =>
            {
                webview.AddJsFunctionCallToQueue("toggleDarkMode", new { isDarkMode = currentTheme == OSAppTheme.Dark });
            });
        }

        void InitWebView(int width, int height)
        {
            var currentTheme = Application.Current.RequestedTheme;

            // Tablets get a text margin of 30 and return early; every other device gets 15, and
            // the platform branches send otherwise identical arguments.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                webview.AddJsFunctionCallToQueue("init", new { width, height, textMargin = 30, textFontSize = settingService.ReaderFontSize, enableScroll = true, enableFPing = false, disableDebug = false, isDarkMode = currentTheme == OSAppTheme.Dark });
                return;
            }

            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    webview.AddJsFunctionCallToQueue("init", new { width, height, textMargin = 15, textFontSize = settingService.ReaderFontSize, enableScroll = true, enableFPing = false, disableDebug = false, isDarkMode = currentTheme == OSAppTheme.Dark });
                    break;
                case Device.Android:
                    webview.AddJsFunctionCallToQueue("init", new { width, height, textMargin = 15, textFontSize = settingService.ReaderFontSize, enableScroll = true, enableFPing = false, disableDebug = false, isDarkMode = currentTheme == OSAppTheme.Dark });
                    break;
                default:
                    webview.AddJsFunctionCallToQueue("init", new { width, height, textMargin = 15, textFontSize = settingService.ReaderFontSize, enableScroll = true, enableFPing = false, disableDebug = false, isDarkMode = currentTheme == OSAppTheme.Dark });
                    break;
            }
        }

        void OpenHelp_Button_Clicked(object sender, EventArgs e)
        {
            navigationService.NavigateAsync(nameof(ReaderHelpView));
        }

        void OpenMenu()
        {
            // Made visible before the slide-in starts, so the menu can be seen while it moves.
            MenuGrid.IsVisible = true;
            MenuView.Animate("anim", input => MenuView.TranslationX = input, -1.0 * tocMenuWidth, 0, 16, 300, Easing.CubicInOut);
        }

        void OpenSettingButton_Clicked(object sender, EventArgs e)
        {
            navigationService.NavigateAsync(nameof(ReaderSettingView));
        }

        void ResizeWebView(int width, int height)
        {
            // Sends only the new size, unlike InitWebView, which also sends margin, font size and
            // theme.
            webview.AddJsFunctionCallToQueue("resize", new { width, height });
        }

        void ToCButton_Clicked(object sender, EventArgs e)
        {
            // This button only opens the menu; closing goes through ToggleMenu(false), e.g. from
            // the message.
            ToggleMenu(true);
        }

        void ToggleMenu(bool args)
        {
            if (args)
            {
                OpenMenu();
                return;
            }

            CloseMenu();
        }

        void webview_OnJSDebug(object sender, JSDebug e)
        {
        }

        /// <summary>
        /// Debounces size changes. For example, changes at 0, 100 and 300 ms start one timer at 0
        /// ms, which fires at about 500 ms and sends the size from 300 ms.
        /// </summary>
        void WebView_SizeChanged(object sender, EventArgs e)
        {
            if (IsResizeFirstRun)
            {
                IsResizeFirstRun = false;
                // リサイズ動作しない問題の対策のため
                return;
            }

            ResizedWebViewWidth = (int)webview.Width;
            ResizedWebViewHeight = (int)webview.Height;

            if (!ResizeProcRunning)
            {
                ResizeProcRunning = true;

                // Returning false makes the timer fire once; a size change after it fires starts a
                // new timer.
                Device.StartTimer(new TimeSpan(0, 0, 0, 0, 500), () =>
                {
                    if (ResizedWebViewWidth.HasValue && ResizedWebViewHeight.HasValue)
                    {
                        ResizeWebView((int)ResizedWebViewWidth, (int)ResizedWebViewHeight);
                    }

                    ResizeProcRunning = false;
                    return false;
                });
            }
        }
    }
}
