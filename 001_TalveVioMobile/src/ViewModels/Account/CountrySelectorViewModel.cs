/*
 * The view model keeps the full CountryList.All and exposes a filtered VisibleCountries for
 * binding. The search command recomputes that list from the full list on every call, so filters
 * never narrow an earlier result. SelectedCountry records the picked item, and the submit command
 * returns it to the previous page. Commands are created on first access and reused after that.
 */
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Services;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace TalveVio.Mobile.ViewModels.Account
{
    /// <summary>
    /// A searchable list of countries. The picked one goes back to the page that opened the
    /// selector as the navigation parameter "selectedCountry".
    /// </summary>
    public class CountrySelectorViewModel : ViewModelBase
    {
        private readonly ICrashReportingService crashReportingService;
        private readonly INavigationService navigationService;
        private ICommand closeCommand;
        private ICommand searchForCountryCommand;
        private CountryModel selectedCountry;
        private ICommand submitSelectionCommand;
        private IReadOnlyList<CountryModel> visibleCountries;

        public CountrySelectorViewModel(ICrashReportingService crashReportingService, IAnalyticsService analyticsService, INavigationService navigationService)
            : base(crashReportingService, analyticsService, navigationService)
        {
            this.crashReportingService = crashReportingService;
            this.navigationService = navigationService;

            // The list starts unfiltered, before any search text arrives.
            VisibleCountries = CountryList.All;
        }

        /// <summary>
        /// Closing goes back without any parameter, so the opening page receives no country.
        /// </summary>
        public ICommand CloseCommand => closeCommand ?? (closeCommand = new Command(async () => await navigationService.GoBackAsync()));

        public ICommand SearchForCountryCommand => searchForCountryCommand ?? (searchForCountryCommand = new Command<string>(SearchForCountry));

        public CountryModel SelectedCountry
        {
            get => selectedCountry;
            set => SetProperty(ref selectedCountry, value);
        }

        public ICommand SubmitSelectionCommand => submitSelectionCommand ?? (submitSelectionCommand = new Command(async () => await SubmitSelectionAsync()));

        public IReadOnlyList<CountryModel> VisibleCountries
        {
            get => visibleCountries;
            set => SetProperty(ref visibleCountries, value);
        }

        /// <summary>
        /// Keeps the countries whose name holds the text, whose code is the text, or whose dialling
        /// code starts with it; empty text shows them all.
        /// </summary>
        private void SearchForCountry(string text)
        {
            var key = text?.Trim();
            if (string.IsNullOrEmpty(key))
            {
                VisibleCountries = CountryList.All;
                return;
            }
            // The text gains a plus sign for dial-code matching, so "44" and "+44" both match dial
            // codes that start with "+44". Name matching is a case-insensitive substring test, the
            // code must match in full ignoring case, and dial codes are compared exactly.
            var dialKey = key.StartsWith("+") ? key : "+" + key;
            VisibleCountries = CountryList.All
                .Where(x => x.Name.IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0
                    || string.Equals(x.Code, key, StringComparison.OrdinalIgnoreCase)
                    || x.DialCode.StartsWith(dialKey, StringComparison.Ordinal))
                .ToList();
        }

        private async Task SubmitSelectionAsync()
        {
            // Without a selection, submitting does nothing and the page stays open.
            if (SelectedCountry == null)
            {
                return;
            }
            var result = await navigationService.GoBackAsync(new NavigationParameters { { "selectedCountry", SelectedCountry } });
            // A failed navigation is only sent to crash reporting. The user sees nothing.
            if (!result.Success && result.Exception != null)
            {
                await crashReportingService.TrackErrorAsync(result.Exception);
            }
        }
    }
}
