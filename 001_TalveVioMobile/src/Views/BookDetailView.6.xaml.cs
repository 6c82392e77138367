using System;
using System.Collections.Generic;
using TalveVio.Mobile.Core.Extensions;
using TalveVio.Mobile.Core.Renderers;
using TalveVio.Mobile.Enums;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.ViewModels;
using MonkeyCache.FileStore;
using Newtonsoft.Json;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookDetailView : ContentPage
    {
        public BookDetailView()
        {
            InitializeComponent();
            _lastConnectionStatus = Connectivity.NetworkAccess;

            var lastSelectedFormat = Barrel.Current.Get<string>("LAST_SELECTED_FORMAT");
            // Nothing is restored when the cached entry is null or empty.
            if (!lastSelectedFormat.IsNullOrEmpty()) _lastReadFormat = JsonConvert.DeserializeObject<Dictionary<string, string>>(lastSelectedFormat);
        }

        private volatile bool _isFirstLoading = true;

        private void MainPage_Appearing(object sender, EventArgs e)
        {
            TransitionLayout.FadeTo(1);
            // Subscribing here and unsubscribing on disappear keeps exactly one handler attached
            // while the page is visible.
            Connectivity.ConnectivityChanged += OnConnectivityChangedAsync;

            if (_isFirstLoading)
            {
                // Clearing the flag before loading starts means a page that reappears does not
                // start a second load.
                _isFirstLoading = false;
                ShowError();
                ShowSkeletonLoading();
                // The load is not awaited, so its exceptions never reach this method.
                _ = PreloadedSampleAndLoadTopBooks();
            }
        }

        private void MainPage_Disappearing(object sender, EventArgs e)
        {
            TransitionLayout.FadeTo(0);
            Connectivity.ConnectivityChanged -= OnConnectivityChangedAsync;
            // Called with null sender and args, so that handler must not use them.
            OnStopDownloadClick(null, null);
        }
    }
}
