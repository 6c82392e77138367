/*
 * Checks what the fixture recorded as the app started: the first page, the first-run currency, the
 * status bar colour and whether an update notice appeared. It then checks the prices on the home
 * page and the update row in settings.
 */
using System;
using System.Linq;
using TalveVio.Mobile.Services;
using TalveVio.Mobile.Views.Account;
using Xamarin.Essentials;
using Xunit;

namespace TalveVio.Tests.App
{
    /// <summary>
    /// The app's start: the first run asks for the country, and a newer app version is told of.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class StartJobsTests
    {
        private readonly AppFixture app;

        public StartJobsTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void FreshStartAsksForTheCountryAndEthiopiaPricesTheStoreInBirr()
        {
            // A fresh start must open the required-settings page first, with ETB as the first-run
            // currency.
            Assert.Equal(typeof(RequiredSettingsView), app.FirstPage);
            Assert.Equal("ETB", app.FirstRunCurrency);

            var home = app.ShowHome();

            // Free books are left out because they carry no price to check.
            var priced = app.OnUi(() => home.NewArrivalBooks.Where(x => !x.IsFree).ToList());
            Assert.NotEmpty(priced);
            Assert.All(priced, x => Assert.Equal("ETB", x.Price.CurrencyType));
            // The storage container name and the start status bar colour are compared with fixed
            // values that the app must produce.
            Assert.Equal("books", app.Resolve<ISettingService>().AzureStorageContainerName);
            Assert.Equal("#FF5F4056", app.StartStatusBarColor);
        }

        [Fact]
        public void NewerVersionIsToldOfAndSettingsOpenItsStorePage()
        {
            Assert.True(app.UpdateNoticeShown);
            var settings = app.OpenSettings();
            // The update row appears once settings finds that the installed version is not the
            // latest; tapping it must hand the store page URI to the launcher last.
            app.WaitUntil(() => !settings.IsLatestVersionInstalled, "the update row");

            app.Tap("Update available");

            Assert.Equal(new Uri("market://details?id=com.jalteno.talveVio"), Launcher.OpenedUris.Last());
        }
    }
}
