using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;
using Prism.Navigation;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Services;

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
        private CountryModel selectedCountry;
        private IReadOnlyList<CountryModel> visibleCountries;

        public CountrySelectorViewModel(ICrashReportingService crashReportingService, IAnalyticsService analyticsService, INavigationService navigationService)
            : base(crashReportingService, analyticsService, navigationService)
        {
            this.crashReportingService = crashReportingService;
            this.navigationService = navigationService;

            VisibleCountries = CountryList.All;
            SearchForCountryCommand = new DelegateCommand<string>(SearchForCountry);
            SubmitSelectionCommand = new DelegateCommand(async () => await SubmitSelectionAsync());
            CloseCommand = new DelegateCommand(async () => await navigationService.GoBackAsync());
        }

        public ICommand CloseCommand { get; }

        public ICommand SearchForCountryCommand { get; }

        public CountryModel SelectedCountry
        {
            get => selectedCountry;
            set => SetProperty(ref selectedCountry, value);
        }

        public ICommand SubmitSelectionCommand { get; }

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
            var dialKey = key.StartsWith("+") ? key : "+" + key;
            VisibleCountries = CountryList.All
                .Where(x => x.Name.IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0
                    || string.Equals(x.Code, key, StringComparison.OrdinalIgnoreCase)
                    || x.DialCode.StartsWith(dialKey, StringComparison.Ordinal))
                .ToList();
        }

        private async Task SubmitSelectionAsync()
        {
            if (SelectedCountry == null)
            {
                return;
            }
            var result = await navigationService.GoBackAsync(new NavigationParameters { { "selectedCountry", SelectedCountry } });
            if (!result.Success && result.Exception != null)
            {
                await crashReportingService.TrackErrorAsync(result.Exception);
            }
        }
    }
}
