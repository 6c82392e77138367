using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Resx;
using TalveVio.Mobile.Services;
using TalveVio.Mobile.Services.Remote;
using TalveVio.Mobile.Services.Remote.Account;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalveVio.Mobile.ViewModels.Account
{
    /// <summary>
    /// Signs in with email and password, or with a phone number and the PIN texted to it, and
    /// tells the pages that show the user's data. A forgotten password is reset by email.
    /// </summary>
    public class SignInViewModel : ViewModelBase
    {
        private readonly IAuthenticationService authService;
        private readonly ICrashReportingService crashReportingService;
        private readonly IForgotPasswordService forgotPasswordService;
        private readonly INavigationService navigationService;
        private readonly IOtpLoginService otpLoginService;
        private readonly IUserDialogs userDialogs;
        private string email;
        private bool isPinSent;
        private string password;
        private string phoneNumber;
        private string pin;

        public SignInViewModel(ICrashReportingService crashReportingService, IAnalyticsService analyticsService, INavigationService navigationService,
            IAuthenticationService authService, IOtpLoginService otpLoginService, IForgotPasswordService forgotPasswordService, IUserDialogs userDialogs)
            : base(crashReportingService, analyticsService, navigationService)
        {
            this.crashReportingService = crashReportingService;
            this.navigationService = navigationService;
            this.authService = authService;
            this.otpLoginService = otpLoginService;
            this.forgotPasswordService = forgotPasswordService;
            this.userDialogs = userDialogs;

            LoginCommand = new DelegateCommand(async () => await SignInAsync(() => authService.LoginAsync(Email, Password), AppResources.login_form_failed));
            SendPinCommand = new DelegateCommand(async () => await SendPinAsync());
            VerifyPinCommand = new DelegateCommand(async () => await SignInAsync(() => otpLoginService.ConfirmLoginCodeAsync(PhoneNumber, Pin), AppResources.otp_login_failed_message));
            ForgotPasswordCommand = new DelegateCommand(async () => await ResetPasswordAsync());
        }

        public string Email
        {
            get => email;
            set => SetProperty(ref email, value);
        }

        public ICommand ForgotPasswordCommand { get; }

        public bool IsPinSent
        {
            get => isPinSent;
            set => SetProperty(ref isPinSent, value);
        }

        public ICommand LoginCommand { get; }

        public string Password
        {
            get => password;
            set => SetProperty(ref password, value);
        }

        public string PhoneNumber
        {
            get => phoneNumber;
            set => SetProperty(ref phoneNumber, value);
        }

        public string Pin
        {
            get => pin;
            set => SetProperty(ref pin, value);
        }

        public ICommand SendPinCommand { get; }

        public ICommand VerifyPinCommand { get; }

        private async Task ResetPasswordAsync()
        {
            if (string.IsNullOrWhiteSpace(Email))
            {
                await ShowMessage(AppResources.fp_form_instructions, null, AppResources.fp_form_title);
                return;
            }
            var sent = await forgotPasswordService.InitResetPasswordAsync(Email);
            await ShowMessage(sent ? AppResources.fp_form_success_message : AppResources.fp_form_error_message, null, AppResources.fp_instruction_title);
        }

        private async Task SendPinAsync()
        {
            if (string.IsNullOrWhiteSpace(PhoneNumber))
            {
                await ShowMessage(AppResources.login_form_invalid_form_message, null, AppResources.login_form_title);
                return;
            }
            IsPinSent = await otpLoginService.RequestLoginCodeAsync(PhoneNumber);
            if (!IsPinSent)
            {
                await ShowMessage(AppResources.otp_login_failed_message, null, AppResources.login_form_title);
            }
        }

        /// <summary>
        /// A sign-in that gives an access token closes the page and sends "UserLoggedIn"; a
        /// refused one shows the server's reason.
        /// </summary>
        private async Task SignInAsync(Func<Task<LogInResponse>> signIn, string failedMessage)
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await ShowMessage(AppResources.login_form_offline, null, AppResources.login_form_title);
                return;
            }
            LogInResponse response = null;
            try
            {
                using (userDialogs.Loading(AppResources.login_form_logging_in_message))
                {
                    response = await signIn();
                }
            }
            catch (Exception ex)
            {
                await crashReportingService.TrackErrorAsync(ex);
                await ShowMessage(AppResources.login_form_exception_message, null, AppResources.login_form_title);
                return;
            }
            if (string.IsNullOrWhiteSpace(response?.AccessToken))
            {
                var reason = response?.IsLockedOut == true ? AppResources.login_form_locked_out : response?.Message ?? failedMessage;
                await ShowMessage(reason, null, AppResources.login_form_title);
                return;
            }
            MessagingCenter.Send<ViewModelBase>(this, MessengerKeys.UserLoggedIn);
            await navigationService.GoBackAsync();
        }
    }
}
