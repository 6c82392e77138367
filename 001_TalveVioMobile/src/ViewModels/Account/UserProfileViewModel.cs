/*
 * Backs the profile editing page. On a forward arrival, OnNavigatedTo loads the profile:
 * ShowProfile first shows local settings, then the server copy once it arrives. A back navigation
 * only picks up the country chosen in the selector. Currency and language are each a pair of flags
 * whose setters clear the partner when one turns true. SaveProfileAsync checks the name, builds a
 * UserProfile from the flags and the loaded profile, and on success updates local settings, sends
 * UpdateUserProfile and pops the page; an authentication failure during load or save opens the
 * sign-in page instead.
 */
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Resx;
using TalveVio.Mobile.Services;
using TalveVio.Mobile.Services.Remote;
using TalveVio.Mobile.Services.Remote.Account;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace TalveVio.Mobile.ViewModels.Account
{
    /// <summary>
    /// Edits the signed-in user's name, country, currency and language. The profile is read from
    /// the server on arrival and saved back; a saved currency also becomes the app's "currency"
    /// setting, and "updateuserprofile" tells the pages that show the name.
    /// </summary>
    public class UserProfileViewModel : ViewModelBase, INavigationAware
    {
        /// <summary>
        /// These are the values sent to the server and compared with its profile; any currency
        /// other than ETB is treated as USD, and any language other than Amharic as English.
        /// </summary>
        private const string Amharic = "Amharic";
        private const string English = "English";
        private const string Etb = "ETB";
        private const string Usd = "USD";

        private readonly ICrashReportingService crashReportingService;
        private readonly INavigationService navigationService;
        private readonly ISettingService settingService;
        private readonly IUserProfileService userProfileService;
        /// <summary>
        /// This stays true until a loaded server profile says otherwise.
        /// </summary>
        private bool canModifyCurrency = true;
        private bool isCurrencyETBSelected;
        private bool isCurrencyUSDSelected;
        private bool isLanguageAmharicSelected;
        private bool isLanguageEnglishSelected;
        private ICommand openCountrySelectorCommand;
        /// <summary>
        /// This is the last profile read from the server, or the last one saved. It is null until a
        /// load succeeds, and a save made then sends no email or phone and takes its country only
        /// from SelectedCountry.
        /// </summary>
        private UserProfile profile;
        private CountryModel selectedCountry;
        private ICommand submitMissingSettingsCommand;
        private ICommand validateUserFullNameCommand;

        public UserProfileViewModel(ICrashReportingService crashReportingService, IAnalyticsService analyticsService, INavigationService navigationService,
            IUserProfileService userProfileService, ISettingService settingService)
            : base(crashReportingService, analyticsService, navigationService)
        {
            this.crashReportingService = crashReportingService;
            this.navigationService = navigationService;
            this.userProfileService = userProfileService;
            this.settingService = settingService;

            // A null, empty or whitespace name fails with the required-name text; any other name
            // passes.
            UserFullName = new ValidatableObject<string>(name => string.IsNullOrWhiteSpace(name) ? AppResources.su_form_name_required : null);
        }

        public bool CanModifyCurrency
        {
            get => canModifyCurrency;
            set => SetProperty(ref canModifyCurrency, value);
        }

        public bool IsCurrencyETBSelected
        {
            get => isCurrencyETBSelected;
            set
            {
                // SetProperty returns true only on a real change, so turning one flag on clears
                // the other, and the nested call stops there because a false value does not touch
                // the pair again. Setting a flag to false leaves its partner unchanged.
                if (SetProperty(ref isCurrencyETBSelected, value) && value)
                {
                    IsCurrencyUSDSelected = false;
                }
            }
        }

        public bool IsCurrencyUSDSelected
        {
            get => isCurrencyUSDSelected;
            set
            {
                if (SetProperty(ref isCurrencyUSDSelected, value) && value)
                {
                    IsCurrencyETBSelected = false;
                }
            }
        }

        public bool IsLanguageAmharicSelected
        {
            get => isLanguageAmharicSelected;
            set
            {
                // Language uses the same pairing as currency.
                if (SetProperty(ref isLanguageAmharicSelected, value) && value)
                {
                    IsLanguageEnglishSelected = false;
                }
            }
        }

        public bool IsLanguageEnglishSelected
        {
            get => isLanguageEnglishSelected;
            set
            {
                if (SetProperty(ref isLanguageEnglishSelected, value) && value)
                {
                    IsLanguageAmharicSelected = false;
                }
            }
        }

        /// <summary>
        /// The chosen country comes back through OnNavigatedTo as a back navigation.
        /// </summary>
        public ICommand OpenCountrySelectorCommand => openCountrySelectorCommand ??
            (openCountrySelectorCommand = new Command(async () => await navigationService.NavigateAsync(nameof(NavigationPath.CountrySelector))));

        public CountryModel SelectedCountry
        {
            get => selectedCountry;
            set => SetProperty(ref selectedCountry, value);
        }

        public ICommand SubmitMissingSettingsCommand => submitMissingSettingsCommand ?? (submitMissingSettingsCommand = new Command(async () => await SaveProfileAsync()));

        public ValidatableObject<string> UserFullName { get; }

        /// <summary>
        /// This runs the name validator on demand so the view can show its error before a save.
        /// </summary>
        public ICommand ValidateUserFullNameCommand => validateUserFullNameCommand ?? (validateUserFullNameCommand = new Command(() => UserFullName.Validate()));

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Loads the profile on arrival; coming back from the country selector brings the chosen
        /// country as "selectedCountry".
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            // A return from the country selector must not reload, because ShowProfile would
            // overwrite the user's unsaved edits with the server copy.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                if (parameters.ContainsKey("selectedCountry"))
                {
                    SelectedCountry = parameters.GetValue<CountryModel>("selectedCountry");
                }
                return;
            }
            await LoadProfileAsync();
        }

        /// <summary>
        /// Shows the local name and currency while the server's profile loads, or when it cannot
        /// be read.
        /// </summary>
        private async Task LoadProfileAsync()
        {
            // Until the server answers, this shows the locally stored name and currency, with
            // English as the language. A missing currency setting shows as USD.
            ShowProfile(settingService.CurrentUserFullName, null, settingService["currency"] as string, English);
            IsBusy = true;
            try
            {
                profile = await userProfileService.GetUserProfileAsync();
                if (profile != null)
                {
                    ShowProfile(profile.FullName, profile.Country, profile.Currency, profile.Language);
                    // Only the server's profile can change CanModifyCurrency.
                    CanModifyCurrency = profile.CanModifyCurrency;
                }
            }
            catch (WebServiceAuthenticationException wsAuth)
            {
                await crashReportingService.TrackErrorAsync(wsAuth);
                // An authentication failure sends the user to the sign-in page.
                await navigationService.NavigateAsync(nameof(NavigationPath.SignInView));
            }
            catch (Exception ex)
            {
                // Any other error leaves the locally shown values in place.
                await crashReportingService.TrackErrorAsync(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task SaveProfileAsync()
        {
            // IsBusy blocks a second save and a save during loading; an invalid name stops here,
            // and its error is set by the validator.
            if (IsBusy || !UserFullName.Validate())
            {
                return;
            }
            // USD is used unless ETB is on, so if both flags are false the profile saves USD.
            var currency = IsCurrencyETBSelected ? Etb : Usd;
            // Email and phone are carried over from the loaded profile because the form does not
            // edit them; a country picked in the selector wins over the stored one.
            var changed = new UserProfile
            {
                FullName = UserFullName.Value.Trim(),
                Email = profile?.Email,
                PhoneNumber = profile?.PhoneNumber,
                Country = SelectedCountry?.Name ?? profile?.Country,
                Currency = currency,
                Language = IsLanguageAmharicSelected ? Amharic : English,
                CanModifyCurrency = CanModifyCurrency
            };
            var saved = false;
            IsBusy = true;
            try
            {
                saved = await userProfileService.UpdateUserProfileAsync(changed);
            }
            catch (WebServiceAuthenticationException wsAuth)
            {
                await crashReportingService.TrackErrorAsync(wsAuth);
                await navigationService.NavigateAsync(nameof(NavigationPath.SignInView));
                // Returning here skips the error dialog, since the user has been sent to sign in.
                return;
            }
            catch (Exception ex)
            {
                await crashReportingService.TrackErrorAsync(ex);
            }
            finally
            {
                IsBusy = false;
            }
            // saved is false both for a false result and for any other exception.
            if (!saved)
            {
                await ShowMessage(AppResources.Settings_Save_Error, null, AppResources.setting_edit_profile_title);
                return;
            }
            // Local state changes only after the server accepts: the kept profile, the currency
            // setting and the stored name.
            profile = changed;
            settingService["currency"] = currency;
            settingService.CurrentUserFullName = changed.FullName;
            MessagingCenter.Send<ViewModelBase>(this, MessengerKeys.UpdateUserProfile);
            await ShowMessage(AppResources.Settings_Saved, null, AppResources.setting_edit_profile_title);
            await navigationService.GoBackAsync();
        }

        private void ShowProfile(string fullName, string country, string currency, string language)
        {
            // CountryList.Find maps the country name to a model. Each pair gets one flag true and
            // one false; for example, a currency of "USD" or null gives ETB false and USD true.
            UserFullName.Value = fullName;
            SelectedCountry = CountryList.Find(country);
            IsCurrencyETBSelected = currency == Etb;
            IsCurrencyUSDSelected = !IsCurrencyETBSelected;
            IsLanguageAmharicSelected = language == Amharic;
            IsLanguageEnglishSelected = !IsLanguageAmharicSelected;
        }
    }
}
