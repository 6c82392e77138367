using System;
using System.Threading.Tasks;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Services;
using TalveVio.Mobile.Services.Remote;
using TalveVio.Mobile.ViewModels;
using TalveVio.Mobile.ViewModels.Account;
using Xunit;

namespace TalveVio.Tests.App
{
    /// <summary>
    /// The user's account: deleting it through the settings page.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class AccountJobsTests
    {
        private readonly AppFixture app;

        public AccountJobsTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public async Task DeletedAccountIsSignedOutAndTheStoreStaysListed()
        {
            var email = $"user-{Guid.NewGuid():N}@talvevio.test";
            var settings = new SettingService();
            Assert.Equal(SignUpResponse.Succeeded, await new SignUpService(settings, new WebRequestProvider(settings, () => null)).SignUpUserAsync("Test User", email, "Passw0rd-1"));
            app.SignIn(email, "Passw0rd-1");
            app.ShowHome();
            var home = app.ViewModel<HomeViewModel>();
            app.Execute(home.OpenSettingCommand);
            app.WaitUntil(() => app.ViewModel<SettingViewModel>()?.IsUserLoggedIn == true, "the settings page");
            app.Execute(app.ViewModel<SettingViewModel>().DeleteAccountCommand);
            app.WaitUntil(() => app.ViewModel<DeleteAccountViewModel>() != null, "the deletion page");
            var deletion = app.ViewModel<DeleteAccountViewModel>();
            app.OnUi(() =>
            {
                deletion.ConfirmedBookPurchasedDataLoss = deletion.ConfirmedNoAccountDataRecovery = deletion.ConfirmedPermanentAccountDeletion = true;
                deletion.AgreeAndContinueCommand.Execute(null);
                deletion.Email = email;
            });

            var (_, code) = await app.Server.WithCodeAsync(email, () =>
            {
                app.Execute(deletion.SendVerificationCodeCommand);
                return Task.FromResult(true);
            });
            app.OnUi(() => deletion.Code = code);
            app.Execute(deletion.DeleteAccountCommand);

            app.WaitUntil(() => app.ViewModel<DeleteAccountViewModel>() == null && !home.IsUserLoggedIn, "the account is deleted");
            app.ShowHome();
            Assert.True(app.OnUi(() => app.ViewModel<HomeViewModel>().NewArrivalBooks.Count > 0));
        }
    }
}
