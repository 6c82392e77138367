/*
 * The page moves through three steps. The three confirmation flags enable AgreeAndContinueCommand,
 * which sets IsAgreed. SendVerificationCodeCommand checks the user name and connectivity, asks the
 * server for a code, and sets IsCodeSent. DeleteAccountCommand sends the same user name with the
 * trimmed code. Both server calls show a loading dialog and send any exception to crash reporting.
 * UserName is recomputed on every call, so it reflects the current fields.
 */
using TalveVio.Mobile.Resx;
using TalveVio.Mobile.Services;
using TalveVio.Mobile.Services.Remote;
using TalveVio.Mobile.Services.Remote.Account;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalveVio.Mobile.ViewModels.Account
{
    /// <summary>
    /// Deletes the user's account: the user accepts the three consequences, names the account by
    /// its email or phone number, and enters the code the server sends there. The app then signs
    /// out, sends "UserLoggedOut" and goes back to the settings page, where signing out also ends.
    /// </summary>
    public class DeleteAccountViewModel : ViewModelBase
    {
        private readonly IAccountService accountService;
        private readonly IAuthenticationService authService;
        private readonly ICrashReportingService crashReportingService;
        private readonly INavigationService navigationService;
        private readonly IUserDialogs userDialogs;
        private ICommand agreeAndContinueCommand;
        private string code;
        private bool confirmedBookPurchasedDataLoss;
        private bool confirmedNoAccountDataRecovery;
        private bool confirmedPermanentAccountDeletion;
        private ICommand deleteAccountCommand;
        private string email;
        private bool isAgreed;
        private bool isCodeSent;
        private string phoneNumber;
        private ICommand sendVerificationCodeCommand;

        public DeleteAccountViewModel(ICrashReportingService crashReportingService, IAnalyticsService analyticsService, INavigationService navigationService,
            IAccountService accountService, IAuthenticationService authService, IUserDialogs userDialogs)
            : base(crashReportingService, analyticsService, navigationService)
        {
            this.crashReportingService = crashReportingService;
            this.navigationService = navigationService;
            this.accountService = accountService;
            this.authService = authService;
            this.userDialogs = userDialogs;
        }

        /// <summary>
        /// CanExecute needs all three flags. ObservesProperty re-evaluates it whenever one of them
        /// changes, so clearing any box disables the button again. IsAgreed is never reset here.
        /// </summary>
        public ICommand AgreeAndContinueCommand => agreeAndContinueCommand ??
            (agreeAndContinueCommand = new DelegateCommand(() => IsAgreed = true,
                () => ConfirmedBookPurchasedDataLoss && ConfirmedNoAccountDataRecovery && ConfirmedPermanentAccountDeletion)
                .ObservesProperty(() => ConfirmedBookPurchasedDataLoss)
                .ObservesProperty(() => ConfirmedNoAccountDataRecovery)
                .ObservesProperty(() => ConfirmedPermanentAccountDeletion));

        public string Code
        {
            get => code;
            set => SetProperty(ref code, value);
        }

        public bool ConfirmedBookPurchasedDataLoss
        {
            get => confirmedBookPurchasedDataLoss;
            set => SetProperty(ref confirmedBookPurchasedDataLoss, value);
        }

        public bool ConfirmedNoAccountDataRecovery
        {
            get => confirmedNoAccountDataRecovery;
            set => SetProperty(ref confirmedNoAccountDataRecovery, value);
        }

        public bool ConfirmedPermanentAccountDeletion
        {
            get => confirmedPermanentAccountDeletion;
            set => SetProperty(ref confirmedPermanentAccountDeletion, value);
        }

        public ICommand DeleteAccountCommand => deleteAccountCommand ?? (deleteAccountCommand = new Command(async () => await DeleteAccountAsync()));

        public string Email
        {
            get => email;
            set => SetProperty(ref email, value);
        }

        public bool IsAgreed
        {
            get => isAgreed;
            set => SetProperty(ref isAgreed, value);
        }

        public bool IsCodeSent
        {
            get => isCodeSent;
            set => SetProperty(ref isCodeSent, value);
        }

        public string PhoneNumber
        {
            get => phoneNumber;
            set => SetProperty(ref phoneNumber, value);
        }

        public ICommand SendVerificationCodeCommand => sendVerificationCodeCommand ??
            (sendVerificationCodeCommand = new Command(async () => await SendVerificationCodeAsync()));

        /// <summary>
        /// The email when one is given, else the phone number.
        /// </summary>
        private string UserName => string.IsNullOrWhiteSpace(Email) ? PhoneNumber?.Trim() : Email.Trim();

        private async Task DeleteAccountAsync()
        {
            // An empty code returns silently. Being offline returns after IsOnlineAsync has shown
            // its message.
            if (string.IsNullOrWhiteSpace(Code) || !await IsOnlineAsync())
            {
                return;
            }
            // deleted stays false when the call throws, so an exception and a false reply show the
            // same generic error.
            var deleted = false;
            try
            {
                // The using closes the loading dialog before any message is shown.
                using (userDialogs.Loading(AppResources.delete_account_deleting_data_and_Account))
                {
                    deleted = await accountService.ConfirmAccountDeletionAsync(UserName, Code.Trim());
                }
            }
            catch (Exception ex)
            {
                await crashReportingService.TrackErrorAsync(ex);
            }
            if (!deleted)
            {
                await ShowMessage(AppResources.delete_account_generic_error, null, AppResources.delete_account_error_title);
                return;
            }
            // The token is invalidated before the message is sent and before the page is left.
            authService.InvalidateAuthToken();
            MessagingCenter.Send<ViewModelBase>(this, MessengerKeys.UserLoggedOut);
            var result = await navigationService.GoBackAsync();
            if (!result.Success && result.Exception != null)
            {
                await crashReportingService.TrackErrorAsync(result.Exception);
            }
        }

        private async Task<bool> IsOnlineAsync()
        {
            // Only full internet access counts. Constrained or local-only access is treated as
            // offline.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                return true;
            }
            await ShowMessage(AppResources.login_form_offline, null, AppResources.delete_account_error_title);
            return false;
        }

        private async Task SendVerificationCodeAsync()
        {
            // The user name is checked before connectivity, so the prompt to enter an email or
            // phone number appears even when offline.
            if (string.IsNullOrWhiteSpace(UserName))
            {
                await ShowMessage(AppResources.delete_account_login_description, null, AppResources.delete_account_title);
                return;
            }
            if (!await IsOnlineAsync())
            {
                return;
            }
            var sent = false;
            try
            {
                using (userDialogs.Loading(AppResources.general_please_wait))
                {
                    sent = await accountService.RequestAccountDeletionAsync(UserName);
                }
            }
            catch (Exception ex)
            {
                // An exception shows the generic error. A false reply, handled below, shows the
                // account-not-found message instead. In both cases IsCodeSent stays false.
                await crashReportingService.TrackErrorAsync(ex);
                await ShowMessage(AppResources.delete_account_generic_error, null, AppResources.delete_account_error_title);
                return;
            }
            if (!sent)
            {
                await ShowMessage(AppResources.delete_account_account_not_found, null, AppResources.delete_account_error_title);
                return;
            }
            // IsCodeSent is set only after the server has accepted the request.
            IsCodeSent = true;
        }
    }
}
