/*
 * Hosts a web-view reader and drives it only by queuing named JavaScript calls on the `webview`
 * control. While the page is visible it enters full-screen mode, follows theme changes and
 * subscribes to three messages. Section content becomes a "loadHtml" call. Completed loading
 * triggers "init" with the view's current size. Font-size updates become "changeFontSize".
 * OnDisappearing undoes each registration, and size changes after the first are merged through a
 * half-second timer into one "resize" call.
 */
using TalveVio.Mobile.Core;
using TalveVio.Mobile.ViewModels;
using Lottie.Forms;
using Prism.Navigation;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.Licensing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Collections.Generic;
using TalveVio.Mobile.Services;
using Xamarin.Essentials;
using TalveVio.Mobile.Models;

namespace TalveVio.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SampleEBookView : ContentPage
    {
        public SampleEBookView(IFullScreenUI fullScreenUI, ISettingService settingService, INavigationService navigationService)
        {
            InitializeComponent();
            this.fullScreenUI = fullScreenUI;
            this.settingService = settingService;
            this.navigationService = navigationService;
        }
        readonly IFullScreenUI fullScreenUI;
        /// <summary>
        /// Static, so the help page opens by itself at most once per process, however many
        /// instances of this page are created, and only on the first launch of the current app
        /// version.
        /// </summary>
        private static bool IsAlreadyShownReaderHelp;
        private readonly INavigationService navigationService;
        private readonly ISettingService settingService;
        /// <summary>
        /// The first SizeChanged event is skipped, because the starting size is passed to the page
        /// through the "init" call in InitWebView.
        /// </summary>
        private bool ResizeFirstRun = true;
        /// <summary>
        /// Latest width and height seen by WebView_SizeChanged, read when the resize timer fires.
        /// </summary>
        private int? ResizeTimerHeight = null;
        /// <summary>
        /// True while a resize timer is pending, so further size changes only update the stored
        /// size.
        /// </summary>
        private bool ResizeTimerRunning;
        private int? ResizeTimerWidth = null;


        protected override void OnAppearing()
        {
            base.OnAppearing();
            fullScreenUI.EnterFullScreenUI();

            // Attached on each appearance and detached in OnDisappearing, so the handler is
            // registered only once at a time.
            Prism.PrismApplicationBase.Current.RequestedThemeChanged += Current_RequestedThemeChanged;

            if (VersionTracking.IsFirstLaunchForCurrentVersion && !IsAlreadyShownReaderHelp)
            {
                IsAlreadyShownReaderHelp = true;
                navigationService.NavigateAsync(nameof(ReaderHelpView));
            }

            // Each section is forwarded with an empty list as the second argument, alongside its
            // HTML, position, last-page flag and marker.
            MessagingCenter.Subscribe<SampleEBookViewModel, EBookSectionData>(this, "LoadContentOnReader", (sender, data) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var parms = new JsFunctionCallParameters<string, List<string>, int, bool, string>(data.Html, new List<string>(), data.Position, data.IsLastPage, data.Marker);
                    webview.AddJsFunctionCallToQueue("loadHtml", parms);
                });
            });
            MessagingCenter.Subscribe<SampleEBookViewModel>(this, "ContentLoadingCompleted", (sender) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The casts to int drop the fraction of the measured size, so a width of 411.7
                    // is sent as 411.
                    InitWebView((int)this.webview.Width, (int)this.webview.Height);
                });
            });

            // Subscribed on ViewModelBase rather than the sample view model, so font-size messages
            // from any view model of that type reach the reader.
            MessagingCenter.Subscribe<ViewModelBase, int>(this, "UpdateFontSize", (sender, size) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var parms = new JsFunctionCallParameters<int>(size);
                    webview.AddJsFunctionCallToQueue("changeFontSize", parms);
                });
            });
        }


        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The sender types, argument type and message key must match the Subscribe calls
            // exactly, or the subscription stays active after the page is gone.
            MessagingCenter.Unsubscribe<SampleEBookViewModel, EBookSectionData>(this, "LoadContentOnReader");
            MessagingCenter.Unsubscribe<SampleEBookViewModel>(this, "ContentLoadingCompleted");
            MessagingCenter.Unsubscribe<ViewModelBase, int>(this, "UpdateFontSize");

            Prism.PrismApplicationBase.Current.RequestedThemeChanged -= Current_RequestedThemeChanged;
            fullScreenUI.ExitFullScreenUI();
        }

        private void Current_RequestedThemeChanged(object sender, AppThemeChangedEventArgs e)
        {
            // The theme is read before switching to the main thread, and the call passes true only
            // for Dark.
            var currentTheme = Xamarin.Forms.Application.Current.RequestedTheme;
            Device.BeginInvokeOnMainThread(() =>
            {
                webview.AddJsFunctionCallToQueue("toggleDarkMode",
                    new JsFunctionCallParameters<bool>((currentTheme == OSAppTheme.Dark) ? true : false));
            });
        }




        private void InitWebView(int width, int height)
        {
            var currentTheme = Xamarin.Forms.Application.Current.RequestedTheme;

            // Tablets pass 30 as the third argument and every phone branch passes 15. The other
            // arguments are the same for all devices.
            if (Device.Idiom == TargetIdiom.Tablet)
                webview.AddJsFunctionCallToQueue("init",
                    new JsFunctionCallParameters<int, int, int, int, bool, bool, bool, bool>(width, height, 30,
                    settingService.ReaderFontSize, true, false, false, (currentTheme == OSAppTheme.Dark)?true:false));
            else
            {
                // All three platform branches build the same call, so a change to one usually
                // needs repeating in the others.
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        webview.AddJsFunctionCallToQueue("init", new JsFunctionCallParameters<int, int, int, int, bool, bool, bool, bool>(width, height,
                            15, settingService.ReaderFontSize, true, false, false, (currentTheme == OSAppTheme.Dark) ? true : false));
                        break;
                    case Device.Android:
                        webview.AddJsFunctionCallToQueue("init", new JsFunctionCallParameters<int, int, int, int, bool, bool, bool, bool>(width, height, 15,
                            settingService.ReaderFontSize, true, false, false, (currentTheme == OSAppTheme.Dark) ? true : false));
                        break;
                    default:
                        webview.AddJsFunctionCallToQueue("init", new JsFunctionCallParameters<int, int, int, int, bool, bool, bool, bool>(width, height, 15,
                            settingService.ReaderFontSize, true, false, false, (currentTheme == OSAppTheme.Dark) ? true : false));
                        break;
                }
            }
        }

        private void OpenHelp_Button_Clicked(object sender, EventArgs e)
        {
            navigationService.NavigateAsync(nameof(ReaderHelpView));
        }
        private void OpenSettingButton_Clicked(object sender, EventArgs e)
        {
            navigationService.NavigateAsync(nameof(ReaderSettingView));
        }

        private void ResizeWebView(int width, int height)
        {
            var parms = new JsFunctionCallParameters<int, int>(width, height);
            webview.AddJsFunctionCallToQueue("resize", parms);
        }

        private void WebView_SizeChanged(object sender, EventArgs e)
        {
            if (ResizeFirstRun)
            {
                ResizeFirstRun=false;
                return;
            }

            // Each event overwrites the stored size. For example, changes to 300, 320 and 340
            // within 500 ms produce a single resize to 340.
            ResizeTimerWidth = (int)webview.Width;
            ResizeTimerHeight = (int)webview.Height;
            if (!ResizeTimerRunning)
            {
                ResizeTimerRunning = true;
                // Returning false makes the timer fire only once. Clearing the flag first lets the
                // next size change start a new timer.
                Device.StartTimer(new TimeSpan(0, 0, 0, 0, 500), () =>
                {
                    if (ResizeTimerWidth.HasValue && ResizeTimerHeight.HasValue)
                    {
                        ResizeWebView(ResizeTimerWidth.Value, ResizeTimerHeight.Value);
                    }
                    ResizeTimerRunning = false;
                    return false;
                });
            }
        }


    }
}
