/*
 * Receives a store book as "selectedBook" and builds the price labels from it. It asks the shelf
 * service whether the signed-in user owns the book, and from that chooses the add button, the buy
 * button, or neither. A free book is added straight through the shelf service. To pay, a
 * MessagingCenter message carrying the currency first toggles the payment panel. PayAsync then
 * asks the card or Telebirr checkout service for a session and opens its URL with the system
 * launcher. Media manager events only copy the sample's playback state into flags. Commands that
 * need an account send a signed-out user to the login-required popup.
 */
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Resx;
using TalveVio.Mobile.Services;
using TalveVio.Mobile.Services.Remote;
using TalveVio.Mobile.Services.Remote.Payment;
using MediaManager;
using MediaManager.Player;
using Prism.Navigation;
using Prism.Services.Dialogs;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalveVio.Mobile.ViewModels
{
    /// <summary>
    /// A store book the user doesn't have on the shelf yet: its sample, adding it when free, and
    /// buying it by card (USD) or Telebirr (ETB). The payment happens outside the app, which then
    /// refreshes the shelf when the checkout links back.
    /// </summary>
    public class BookDetailViewModel : ViewModelBase, INavigationAware
    {
        private readonly IAfroBirrCheckoutService afroBirrCheckoutService;
        private readonly IAuthenticationService authService;
        private readonly IBookShelfService bookShelfService;
        private readonly ICheckoutService checkoutService;
        private readonly ICrashReportingService crashReportingService;
        private readonly IDialogService dialogService;
        private readonly IMediaManager mediaManager = CrossMediaManager.Current;
        private readonly INavigationService navigationService;
        private readonly ISettingService settingService;
        private ICommand addToShelfCommand;
        /// <summary>
        /// Must be true before PayAsync does anything; while it is false, both pay commands
        /// silently return.
        /// </summary>
        private bool agreeToTermsOfSale;
        private ICommand closePaymentOptionsCommand;
        private BookStoreItemViewModel currentEbook;
        private ICommand gotoLinkCommand;
        private bool isBufferingAudioSample;
        private bool isPlayingAudioSample;
        private bool isPurchaseOngoing;
        private ICommand openAuthorProfileCommand;
        private ICommand payWithCreditCardCommand;
        private ICommand payWithTeleBirrCommand;
        private ICommand sampleEbookCommand;
        private bool showAddToShelf;
        private bool showBuyButton;
        private ICommand togglePaymentWindowCommand;

        public BookDetailViewModel(ICrashReportingService crashReportingService, IAnalyticsService analyticsService, INavigationService navigationService,
            IAuthenticationService authService, IBookShelfService bookShelfService, ICheckoutService checkoutService,
            IAfroBirrCheckoutService afroBirrCheckoutService, IDialogService dialogService, ISettingService settingService)
            : base(crashReportingService, analyticsService, navigationService)
        {
            this.crashReportingService = crashReportingService;
            this.navigationService = navigationService;
            this.authService = authService;
            this.bookShelfService = bookShelfService;
            this.checkoutService = checkoutService;
            this.afroBirrCheckoutService = afroBirrCheckoutService;
            this.dialogService = dialogService;
            this.settingService = settingService;
        }

        public ICommand AddToShelfCommand => addToShelfCommand ?? (addToShelfCommand = new Command(async () => await AddToShelfAsync()));

        public bool AgreeToTermsOfSale
        {
            get => agreeToTermsOfSale;
            set => SetProperty(ref agreeToTermsOfSale, value);
        }

        /// <summary>
        /// Sends the same toggle message as TogglePaymentWindowAsync, with the same currency, but
        /// without the login check.
        /// </summary>
        public ICommand ClosePaymentOptionsCommand => closePaymentOptionsCommand ??
            (closePaymentOptionsCommand = new Command(() => MessagingCenter.Send<ViewModelBase, string>(this, MessengerKeys.TogglePaymentPanel, PaymentCurrency)));

        public BookStoreItemViewModel CurrentEbook
        {
            get => currentEbook;
            set => SetProperty(ref currentEbook, value);
        }

        public ICommand GotoLinkCommand => gotoLinkCommand ??
            (gotoLinkCommand = new Command<string>(async link => await Launcher.OpenAsync(new Uri(link ?? settingService.TermsOfServiceUrl))));

        public bool IsBufferingAudioSample
        {
            get => isBufferingAudioSample;
            set => SetProperty(ref isBufferingAudioSample, value);
        }

        public bool IsPlayingAudioSample
        {
            get => isPlayingAudioSample;
            set => SetProperty(ref isPlayingAudioSample, value);
        }

        public bool IsPurchaseOngoing
        {
            get => isPurchaseOngoing;
            set => SetProperty(ref isPurchaseOngoing, value);
        }

        public ICommand OpenAuthorProfileCommand => openAuthorProfileCommand ??
            (openAuthorProfileCommand = new Command<PersonViewModel>(async author => await OpenAuthorProfileAsync(author)));

        /// <summary>
        /// The currency code picks both the provider in PayAsync and the CurrencyType sent in the
        /// checkout request.
        /// </summary>
        public ICommand PayWithCreditCardCommand => payWithCreditCardCommand ?? (payWithCreditCardCommand = new Command(async () => await PayAsync("USD")));

        public ICommand PayWithTeleBirrCommand => payWithTeleBirrCommand ?? (payWithTeleBirrCommand = new Command(async () => await PayAsync("ETB")));

        public ICommand SampleEbookCommand => sampleEbookCommand ?? (sampleEbookCommand = new Command(async () => await OpenSampleAsync()));

        public bool ShowAddToShelf
        {
            get => showAddToShelf;
            set => SetProperty(ref showAddToShelf, value);
        }

        public bool ShowBuyButton
        {
            get => showBuyButton;
            set => SetProperty(ref showBuyButton, value);
        }

        /// <summary>
        /// Empty while the book or its price is missing. Otherwise it shows the tax with two
        /// decimals and the currency code. For example, Tax 1.5 in ETB gives "1.50 ETB", with the
        /// current culture's decimal separator.
        /// </summary>
        public string TaxDisplay => CurrentEbook?.Price == null ? string.Empty : $"{CurrentEbook.Price.Tax:0.00} {CurrentEbook.Price.CurrencyType}";

        public ICommand TogglePaymentWindowCommand => togglePaymentWindowCommand ??
            (togglePaymentWindowCommand = new Command(async () => await TogglePaymentWindowAsync()));

        /// <summary>
        /// Price plus tax with two decimals. For example, 10 and 1.5 in USD give "11.50 USD".
        /// </summary>
        public string TotalPrice => CurrentEbook?.Price == null ? string.Empty : $"{CurrentEbook.Price.Price + CurrentEbook.Price.Tax:0.00} {CurrentEbook.Price.CurrencyType}";

        /// <summary>
        /// Any currency other than ETB is treated as USD, including a missing price.
        /// </summary>
        private string PaymentCurrency => CurrentEbook?.Price?.CurrencyType == "ETB" ? "ETB" : "USD";

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            mediaManager.StateChanged -= MediaManager_StateChanged;
        }

        /// <summary>
        /// Whether the book is on the user's shelf is asked again on every arrival, as a purchase
        /// may have finished outside the app meanwhile.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Subscribed on every arrival; OnNavigatedFrom removes the handler again.
            mediaManager.StateChanged += MediaManager_StateChanged;
            // Only a fresh arrival reads the book, and a back arrival keeps the current one. With
            // null parameters the check is true, so the book becomes null and the refresh below
            // does nothing.
            if (parameters?.GetNavigationMode() != NavigationMode.Back)
            {
                CurrentEbook = parameters?.GetValue<BookStoreItemViewModel>("selectedBook");
                // TaxDisplay and TotalPrice are computed from CurrentEbook and raise no change
                // events themselves, so they are announced here after the book changes.
                RaisePropertyChanged(nameof(TaxDisplay));
                RaisePropertyChanged(nameof(TotalPrice));
            }
            await RefreshShelfStateAsync();
        }

        private async Task AddToShelfAsync()
        {
            if (!authService.CheckLoginStatus())
            {
                await navigationService.NavigateAsync(nameof(NavigationPath.LoginRequiredView));
                return;
            }
            IsBusy = true;
            try
            {
                // A false result shows the "failed" message, and an exception shows the "error"
                // message. Both use the same add-to-shelf error title.
                if (await bookShelfService.AddFreeBookToShelfAsync(CurrentEbook.Id))
                {
                    // Other listeners learn of the new shelf entry through MessagingCenter. The
                    // refresh then hides the add button, since the book is now on the shelf.
                    MessagingCenter.Send(this, MessengerKeys.EBookPurchased);
                    await RefreshShelfStateAsync();
                    await ShowDisappearingMessage(AppResources.book_details_success_adding_ebook_to_shelf, 3);
                }
                else
                {
                    await ShowMessage(AppResources.book_details_failed_adding_ebook_to_shelf, null, AppResources.book_details_add_to_shelf_error);
                }
            }
            catch (Exception ex)
            {
                await crashReportingService.TrackErrorAsync(ex);
                await ShowMessage(AppResources.book_details_error_adding_ebook_to_shelf, null, AppResources.book_details_add_to_shelf_error);
            }
            finally
            {
                // Cleared on success, on a false result and on an exception alike.
                IsBusy = false;
            }
        }

        private void MediaManager_StateChanged(object sender, MediaManager.Playback.StateChangedEventArgs e)
        {
            IsPlayingAudioSample = e.State == MediaPlayerState.Playing;
            IsBufferingAudioSample = e.State == MediaPlayerState.Buffering || e.State == MediaPlayerState.Loading;
        }

        private async Task OpenAuthorProfileAsync(PersonViewModel author)
        {
            if (author != null)
            {
                // Only the id and names are known here, so the author page gets an item with no
                // biography, no picture and an empty book list.
                var authorProfile = new AuthorProfileItemViewModel(new AuthorProfile { Id = author.Id, FirstName = author.FirstName, LastName = author.LastName });
                await navigationService.NavigateAsync(nameof(NavigationPath.AuthorProfile), new NavigationParameters { { "selectedAuthor", authorProfile } });
            }
        }

        /// <summary>
        /// An audiobook's sample plays in the sample player; an e-book's opens in the sample
        /// reader.
        /// </summary>
        private async Task OpenSampleAsync()
        {
            // BookType.Audio opens the sample player; any other type opens the sample reader. Both
            // pages receive the id and the whole item.
            var samplePage = CurrentEbook.Type == BookType.Audio ? nameof(NavigationPath.AudioSamplePlayer) : nameof(NavigationPath.SampleBook);
            await navigationService.NavigateAsync(samplePage, new NavigationParameters
            {
                { "selectedSampleId", CurrentEbook.Id },
                { "selectedBook", CurrentEbook }
            });
        }

        /// <summary>
        /// Opens a checkout for the book with the provider of the currency; Telebirr's steps are
        /// explained first. Nothing is bought here: the shelf shows the book once the provider
        /// has been paid.
        /// </summary>
        private async Task PayAsync(string currency)
        {
            if (!AgreeToTermsOfSale)
            {
                return;
            }
            if (currency == "ETB")
            {
                // Only a dialog result whose "pay" parameter is true goes on. Closing the Telebirr
                // instructions any other way cancels the purchase.
                var instructions = await dialogService.ShowDialogAsync("TelebirrInstructionsView");
                if (instructions.Parameters.GetValue<bool>("pay") != true)
                {
                    return;
                }
            }
            // On for the whole request and cleared in finally, whatever the outcome.
            IsPurchaseOngoing = true;
            try
            {
                var request = new CreateCheckoutSessionRequest { BookId = CurrentEbook.Id, CurrencyType = currency };
                // ETB goes to the AfroBirr checkout service, and anything else to the card
                // checkout service. Both take the same request.
                var checkout = currency == "ETB"
                    ? await afroBirrCheckoutService.CreateCheckoutAsync(request)
                    : await checkoutService.CreateCheckoutSessionAsync(request);
                // A missing or blank checkout URL ends silently. Only an exception shows the error
                // message.
                if (!string.IsNullOrWhiteSpace(checkout?.Url))
                {
                    await Launcher.OpenAsync(new Uri(checkout.Url));
                }
            }
            catch (Exception ex)
            {
                await crashReportingService.TrackErrorAsync(ex);
                await ShowMessage(AppResources.book_detail_unable_to_navigate);
            }
            finally
            {
                IsPurchaseOngoing = false;
            }
        }

        private async Task RefreshShelfStateAsync()
        {
            if (CurrentEbook == null)
            {
                return;
            }
            // The shelf is asked only for a signed-in user. A signed-out user counts as not owning
            // the book, so they still see add or buy and are sent to log in when they tap it.
            var isOnShelf = authService.CheckLoginStatus() && await bookShelfService.CheckBookInUserShelfAsync(CurrentEbook.Id);
            // At most one button is shown. A free book not on the shelf shows add, a paid one
            // shows buy, and an owned book shows neither.
            ShowAddToShelf = !isOnShelf && CurrentEbook.IsFree;
            ShowBuyButton = !isOnShelf && !CurrentEbook.IsFree;
        }

        /// <summary>
        /// Paying needs a signed-in user; the panel shown is the one for the book's currency.
        /// </summary>
        private async Task TogglePaymentWindowAsync()
        {
            if (!authService.CheckLoginStatus())
            {
                await navigationService.NavigateAsync(nameof(NavigationPath.LoginRequiredView));
                return;
            }
            // The currency tells the listener which payment panel to show: ETB for Telebirr, USD
            // for card.
            MessagingCenter.Send<ViewModelBase, string>(this, MessengerKeys.TogglePaymentPanel, PaymentCurrency);
        }
    }
}
