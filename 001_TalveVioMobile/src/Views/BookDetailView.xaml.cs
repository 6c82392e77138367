/*
 * Code-behind for a book detail page that slides a USD panel and an ETB panel up and down behind a
 * shared overlay. The constructor fills templated content and caches the screen height, and open
 * panels reach half of it. While the page is visible, view models can send "TogglePaymentPanel"
 * messages carrying a currency code, and these are handled on the main thread. On leaving the
 * page, any sample audio that is playing or buffering is stopped, the subscription is dropped and
 * both panels close.
 */
using System;
using TalveVio.Mobile.ViewModels;
using MediaManager;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookDetailView : ContentPage
    {
        /// <summary>
        /// Screen height in device-independent units. For example, 1920 px at density 3 gives 640,
        /// so an open panel is 320 tall.
        /// </summary>
        private readonly double mainDisplayHeight;

        public BookDetailView()
        {
            // Named elements are only assigned inside InitializeComponent, so the content setup
            // below must come after it.
            InitializeComponent();
            BindableLayout.SetItemTemplate(authorsList, CreateAuthorTemplate());
            storeActions.Content = CreateStoreActions();
            usdPaymentPanel.Content = CreateCreditCardPaymentPanel();
            etbPaymentPanel.Content = CreateTeleBirrPaymentPanel();

            //Get Metrics
            var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            var density = mainDisplayInfo.Density;
            this.mainDisplayHeight = mainDisplayInfo.Height / density;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Paired with the Unsubscribe in OnDisappearing, so messages are only handled while
            // the page is shown.
            MessagingCenter.Subscribe<ViewModelBase, string>(this, "TogglePaymentPanel",
                (sender, currency) =>
                {
                    // The sender may publish from any thread, and layout changes and animations
                    // must run on the UI thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        this.TogglePaymentPanel(currency);
                    });
                });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            var viewModel = this.BindingContext as BookDetailViewModel;
            if (viewModel != null)
            {
                // The player is only stopped if this page's sample is active, so leaving the page
                // otherwise leaves playback alone.
                if (viewModel.IsPlayingAudioSample || viewModel.IsBufferingAudioSample)
                {
                    CrossMediaManager.Current.Stop();
                }
            }

            MessagingCenter.Unsubscribe<ViewModelBase, string>(this, "TogglePaymentPanel");
            // Resetting both panels to height 0 means the page comes back with them hidden.
            this.CloseTeleBirrPaymentPanel();
            this.CloseUSDPaymentPanel();

       }

        /// <summary>
        /// Cancel only affects the USD panel.
        /// </summary>
        void Cancel_Panel(object sender, EventArgs e)
        {
            this.CloseUSDPaymentPanel();
        }

        /// <summary>
        /// The checkout button toggles only the USD panel.
        /// </summary>
        void CheckoutButton_Clicked(object sender, EventArgs e)
        {
            this.TogglePaymentOptions();
        }

        void CloseTeleBirrPaymentPanel()
        {
            // A HeightRequest of 0 means the panel is already closed. Returning here avoids
            // replaying the animation and hiding the overlay again.
            if (this.etbPaymentPanel.HeightRequest == 0)
                return;

            Device.BeginInvokeOnMainThread(() =>
            {
                this.MenuOverlay.IsVisible = false;
            });

            // Animate close etb payment panel
            this.etbPaymentPanel.Animate("anim", input =>
            {
                // Animate sweeps from half the screen height down to 0 over 64 ms in 32 ms ticks,
                // writing each interpolated value here.
                this.etbPaymentPanel.HeightRequest = input;
            }, this.mainDisplayHeight * 1 / 2, 0, 32, 64, Easing.SinOut);
        }

        void CloseUSDPaymentPanel()
        {
            if (this.usdPaymentPanel.HeightRequest == 0)
                return;

            Device.BeginInvokeOnMainThread(() =>
            {
                this.MenuOverlay.IsVisible = false;
            });

            // Animate close usd payment panel
            this.usdPaymentPanel.Animate("anim", input =>
            {
                this.usdPaymentPanel.HeightRequest = input;
            }, this.mainDisplayHeight * 1 / 2, 0, 32, 64, Easing.SinOut);
        }

        void OpenTeleBirrPaymentPanel()
        {
            // A panel only opens from fully closed, so a second open request does not restart the
            // animation.
            if (this.etbPaymentPanel.HeightRequest != 0)
                return;

            Device.BeginInvokeOnMainThread(() =>
            {
                this.MenuOverlay.IsVisible = true;
            });

            // Animate open etb payment panel
            this.etbPaymentPanel.Animate("anim", input =>
            {
                this.etbPaymentPanel.HeightRequest = input;
            }, 0, this.mainDisplayHeight * 1 / 2, 32, 64, Easing.SinIn);
        }

        void OpenUSDPaymentPanel()
        {
            if (this.usdPaymentPanel.HeightRequest != 0)
                return;

            Device.BeginInvokeOnMainThread(() =>
            {
                this.MenuOverlay.IsVisible = true;
            });

            // Animate open usd payment panel
            this.usdPaymentPanel.Animate("anim", input =>
            {
                this.usdPaymentPanel.HeightRequest = input;
            }, 0, this.mainDisplayHeight * 1 / 2, 32, 64, Easing.SinIn);
        }

        void TogglePaymentOptions()
        {
            // The decision uses the rendered Height, while the Open and Close guards test
            // HeightRequest.
            if (this.usdPaymentPanel.Height == 0)
            {
                this.OpenUSDPaymentPanel();
            }
            else
            {
                this.CloseUSDPaymentPanel();
            }
        }

        void TogglePaymentPanel(string currency)
        {
            // The match is exact and case-sensitive, and any currency other than "ETB" or "USD"
            // does nothing.
            if (currency.Equals("ETB"))
            {
                if (this.etbPaymentPanel.Height == 0)
                {
                    this.OpenTeleBirrPaymentPanel();
                }
                else
                {
                    this.CloseTeleBirrPaymentPanel();
                }
            }
            else if (currency.Equals("USD"))
            {
                if (this.usdPaymentPanel.Height == 0)
                {
                    this.OpenUSDPaymentPanel();
                }
                else
                {
                    this.CloseUSDPaymentPanel();
                }
            }
        }
    }
}
