/*
 * Backs the sign-in page. Each button is a command built on first use; it reads the bound fields
 * (Email, Password, PhoneNumber, Pin, FullName, ConfirmPassword) when it runs and calls one remote
 * service. Password login, PIN login and PIN sign-up confirmation all go through SignInAsync. That
 * method checks connectivity, shows a loading dialog, and when a token comes back it sends
 * UserLoggedIn and pops the page. The PIN flows take two steps in order: a send command sets
 * IsPinSent or IsSignUpPinSent from the server's answer, then a verify command posts PhoneNumber
 * with Pin. Exceptions go to the crash reporting service, and the user sees a localized text
 * through ShowMessage.
 */
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Resx;
using TalveVio.Mobile.Services;
using TalveVio.Mobile.Services.Remote;
using TalveVio.Mobile.Services.Remote.Account;
using Acr.UserDialogs;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalveVio.Mobile.ViewModels.Account
{
    /// <summary>
    /// Signs in with email and password, or with a phone number and the PIN texted to it, and
    /// tells the pages that show the user's data. A forgotten password is reset by email. A new
    /// user signs up on the same page, by email or by phone.
    /// </summary>
    public class SignInViewModel : ViewModelBase
    {
        /// <summary>
        /// The base class also receives crash reporting and navigation; these fields keep the
        /// class's own references so its methods can call them directly.
        /// </summary>
        private readonly IAuthenticationService authService;
        private readonly ICrashReportingService crashReportingService;
        private readonly IForgotPasswordService forgotPasswordService;
        private readonly INavigationService navigationService;
        private readonly IOtpLoginService otpLoginService;
        private readonly IOtpSignupService otpSignupService;
        private readonly ISignUpService signUpService;
        private readonly IUserDialogs userDialogs;
        private string confirmPassword;
        private string email;
        private ICommand forgotPasswordCommand;
        private string fullName;
        /// <summary>
        /// Only the send methods write these flags, each time from the call's result, so a failed
        /// resend sets them back to false.
        /// </summary>
        private bool isPinSent;
        private bool isSignUpPinSent;
        private bool isSigningUp;
        private ICommand loginCommand;
        private string password;
        private string phoneNumber;
        private string pin;
        private ICommand resendEmailCommand;
        private ICommand sendPinCommand;
        private ICommand sendSignUpPinCommand;
        private ICommand signUpCommand;
        private string signUpMessage;
        private ICommand toggleSignUpCommand;
        private ICommand verifyPinCommand;
        private ICommand verifySignUpPinCommand;

        /// <summary>
        /// analyticsService is passed only to the base class and is not kept here.
        /// </summary>
        public SignInViewModel(ICrashReportingService crashReportingService, IAnalyticsService analyticsService, INavigationService navigationService,
            IAuthenticationService authService, IOtpLoginService otpLoginService, IForgotPasswordService forgotPasswordService, IUserDialogs userDialogs,
            ISignUpService signUpService, IOtpSignupService otpSignupService)
            : base(crashReportingService, analyticsService, navigationService)
        {
            this.crashReportingService = crashReportingService;
            this.navigationService = navigationService;
            this.authService = authService;
            this.otpLoginService = otpLoginService;
            this.forgotPasswordService = forgotPasswordService;
            this.userDialogs = userDialogs;
            this.signUpService = signUpService;
            this.otpSignupService = otpSignupService;
        }

        public string ConfirmPassword
        {
            get => confirmPassword;
            set => SetProperty(ref confirmPassword, value);
        }

        public string Email
        {
            get => email;
            set => SetProperty(ref email, value);
        }

        /// <summary>
        /// Each command field is filled on its first read and then reused, so every binding gets
        /// the same instance.
        /// </summary>
        public ICommand ForgotPasswordCommand => forgotPasswordCommand ?? (forgotPasswordCommand = new Command(async () => await ResetPasswordAsync()));

        public string FullName
        {
            get => fullName;
            set => SetProperty(ref fullName, value);
        }

        public bool IsPinSent
        {
            get => isPinSent;
            set => SetProperty(ref isPinSent, value);
        }

        public bool IsSignUpPinSent
        {
            get => isSignUpPinSent;
            set => SetProperty(ref isSignUpPinSent, value);
        }

        public bool IsSigningUp
        {
            get => isSigningUp;
            set => SetProperty(ref isSigningUp, value);
        }

        /// <summary>
        /// The lambda reads Email and Password when the command runs, so later edits are used;
        /// login_form_failed shows only when the server refuses without giving a message.
        /// </summary>
        public ICommand LoginCommand => loginCommand ??
            (loginCommand = new Command(async () => await SignInAsync(() => authService.LoginAsync(Email, Password), AppResources.login_form_failed)));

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

        public ICommand ResendEmailCommand => resendEmailCommand ?? (resendEmailCommand = new Command(async () => await ResendEmailAsync()));

        public ICommand SendPinCommand => sendPinCommand ?? (sendPinCommand = new Command(async () => await SendPinAsync()));

        public ICommand SendSignUpPinCommand => sendSignUpPinCommand ?? (sendSignUpPinCommand = new Command(async () => await SendSignUpPinAsync()));

        public ICommand SignUpCommand => signUpCommand ?? (signUpCommand = new Command(async () => await SignUpAsync()));

        /// <summary>
        /// The success text of an email sign-up, with the email; null until one succeeds.
        /// </summary>
        public string SignUpMessage
        {
            get => signUpMessage;
            set => SetProperty(ref signUpMessage, value);
        }

        /// <summary>
        /// This flips the flag without any checks, and the other fields keep their values across
        /// the switch.
        /// </summary>
        public ICommand ToggleSignUpCommand => toggleSignUpCommand ?? (toggleSignUpCommand = new Command(() => IsSigningUp = !IsSigningUp));

        /// <summary>
        /// Login and sign-up confirmation share the PhoneNumber and Pin fields; only the service
        /// called and the fallback text differ.
        /// </summary>
        public ICommand VerifyPinCommand => verifyPinCommand ??
            (verifyPinCommand = new Command(async () => await SignInAsync(() => otpLoginService.ConfirmLoginCodeAsync(PhoneNumber, Pin), AppResources.otp_login_failed_message)));

        public ICommand VerifySignUpPinCommand => verifySignUpPinCommand ??
            (verifySignUpPinCommand = new Command(async () => await SignInAsync(() => otpSignupService.ConfirmSignupCodeAsync(PhoneNumber, Pin), AppResources.otp_registration_failed_message)));

        /// <summary>
        /// Always ends with exactly one message. A true result shows the success text; otherwise
        /// the failure text is formatted with a reason, which is the exception message, or empty
        /// when the service just returned false.
        /// </summary>
        private async Task ResendEmailAsync()
        {
            var sent = false;
            var reason = string.Empty;
            try
            {
                sent = await signUpService.ResendConfirmationEmail(Email);
            }
            catch (Exception ex)
            {
                await crashReportingService.TrackErrorAsync(ex);
                reason = ex.Message;
            }
            await ShowMessage(sent ? AppResources.su_welcome_resend_success : string.Format(AppResources.su_welcome_resend_failed, reason), null, AppResources.su_welcome_page_title);
        }

        private async Task ResetPasswordAsync()
        {
            // A null, empty or whitespace Email shows the instructions instead of calling the
            // service.
            if (string.IsNullOrWhiteSpace(Email))
            {
                await ShowMessage(AppResources.fp_form_instructions, null, AppResources.fp_form_title);
                return;
            }
            // The service's boolean picks either the success text or the error text.
            var sent = await forgotPasswordService.InitResetPasswordAsync(Email);
            await ShowMessage(sent ? AppResources.fp_form_success_message : AppResources.fp_form_error_message, null, AppResources.fp_instruction_title);
        }

        private async Task SendPinAsync()
        {
            // A blank phone number stops here with the invalid-form text.
            if (string.IsNullOrWhiteSpace(PhoneNumber))
            {
                await ShowMessage(AppResources.login_form_invalid_form_message, null, AppResources.login_form_title);
                return;
            }
            // IsPinSent holds the call's result, so it is true only after the request succeeds; a
            // false result also shows the failure text.
            IsPinSent = await otpLoginService.RequestLoginCodeAsync(PhoneNumber);
            if (!IsPinSent)
            {
                await ShowMessage(AppResources.otp_login_failed_message, null, AppResources.login_form_title);
            }
        }

        private async Task SendSignUpPinAsync()
        {
            // Only FullName is checked here; PhoneNumber goes to the service as typed.
            if (string.IsNullOrWhiteSpace(FullName))
            {
                await ShowMessage(AppResources.su_form_name_required, null, AppResources.su_signup_failed_title);
                return;
            }
            // The using block closes the loading dialog before any failure message is shown.
            using (userDialogs.Loading(AppResources.su_sending_confirmation_code))
            {
                IsSignUpPinSent = await otpSignupService.RequestSignupCodeAsync(new UserProfile { FullName = FullName, PhoneNumber = PhoneNumber });
            }
            if (!IsSignUpPinSent)
            {
                await ShowMessage(AppResources.otp_registration_failed_message, null, AppResources.su_signup_failed_title);
            }
        }

        /// <summary>
        /// A sign-in that gives an access token closes the page and sends "UserLoggedIn"; a
        /// refused one shows the server's reason.
        /// </summary>
        private async Task SignInAsync(Func<Task<LogInResponse>> signIn, string failedMessage)
        {
            // This check runs first, so an offline device gets its own message and the service is
            // never called.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await ShowMessage(AppResources.login_form_offline, null, AppResources.login_form_title);
                return;
            }
            // The response stays null if signIn returns null; the null-conditional checks below
            // then fall through to failedMessage.
            LogInResponse response = null;
            try
            {
                using (userDialogs.Loading(AppResources.login_form_logging_in_message))
                {
                    // If the call throws, the using block closes the loading dialog before the
                    // catch shows the exception text.
                    response = await signIn();
                }
            }
            catch (Exception ex)
            {
                await crashReportingService.TrackErrorAsync(ex);
                await ShowMessage(AppResources.login_form_exception_message, null, AppResources.login_form_title);
                return;
            }
            // A missing or blank AccessToken counts as a refusal. The reason is chosen in order:
            // the lock-out text if IsLockedOut is true, else the server's Message, else
            // failedMessage. For example, a null response shows failedMessage.
            if (string.IsNullOrWhiteSpace(response?.AccessToken))
            {
                var reason = response?.IsLockedOut == true ? AppResources.login_form_locked_out : response?.Message ?? failedMessage;
                await ShowMessage(reason, null, AppResources.login_form_title);
                return;
            }
            // Listeners hear of the login first; then this page is popped.
            MessagingCenter.Send<ViewModelBase>(this, MessengerKeys.UserLoggedIn);
            await navigationService.GoBackAsync();
        }

        /// <summary>
        /// Registers by email after the form's checks (name given, passwords match); success
        /// shows its text with the email, each refusal the text for its reason.
        /// </summary>
        private async Task SignUpAsync()
        {
            if (string.IsNullOrWhiteSpace(FullName))
            {
                await ShowMessage(AppResources.su_form_name_required, null, AppResources.su_signup_failed_title);
                return;
            }
            // This is a string comparison in which two nulls count as equal, so an untouched pair
            // of password fields passes this check.
            if (Password != ConfirmPassword)
            {
                await ShowMessage(AppResources.su_confirm_pass_no_match, null, AppResources.su_signup_failed_title);
                return;
            }
            SignUpResponse response;
            try
            {
                using (userDialogs.Loading(AppResources.su_form_fields_progress))
                {
                    response = await signUpService.SignUpUserAsync(FullName, Email, Password);
                }
            }
            catch (Exception ex)
            {
                // Any exception is treated as a plain failure, so the user still sees the generic
                // refusal text.
                await crashReportingService.TrackErrorAsync(ex);
                response = SignUpResponse.Failed;
            }
            // Success shows no dialog; SignUpMessage gets the success format filled with Email.
            if (response == SignUpResponse.Succeeded)
            {
                SignUpMessage = string.Format(AppResources.su_form_success_message, Email);
                return;
            }
            // DuplicateEmail and PasswordComplexity get their own texts; Failed and any other
            // value get the generic one.
            var reason = response == SignUpResponse.DuplicateEmail ? AppResources.su_form_failure_message_dup_email
                : response == SignUpResponse.PasswordComplexity ? AppResources.su_form_failure_message_password_complexity
                : AppResources.su_form_failure_message;
            await ShowMessage(reason, null, AppResources.su_signup_failed_title);
        }
    }
}
