using System.Threading.Tasks;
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
            var email = await app.SignInNewUserAsync();
            app.Execute(app.OpenSettings().DeleteAccountCommand);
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

            app.WaitUntil(() => app.ViewModel<DeleteAccountViewModel>() == null && app.ViewModel<SettingViewModel>()?.IsUserLoggedIn == false, "the account is deleted");
            Assert.False((await app.Resolve<IAuthenticationService>().LoginAsync(email, AppFixture.NewUserPassword)).Succeeded);
            var home = app.ShowHome();
            Assert.True(app.OnUi(() => home.NewArrivalBooks.Count > 0));
        }
    }
}
