/*
 * Drives the running app through the AppFixture that xUnit gives every class in the AppCollection
 * collection. Those classes therefore run one after another and see whatever state the fixture
 * keeps, so each test first signs in or opens the page it needs. View-model properties are set
 * inside app.OnUi, and commands run through app.Execute. Anything that arrives later is waited for
 * with app.WaitUntil and a description. Codes the server sends by email or text are caught by
 * wrapping the sending command in app.Server.WithCodeAsync, and services resolved from the app's
 * container check afterwards what the server kept.
 */
using System.Linq;
using System.Threading.Tasks;
using TalveVio.Mobile.Resx;
using TalveVio.Mobile.Services;
using TalveVio.Mobile.Services.Remote;
using TalveVio.Mobile.Services.Remote.Account;
using TalveVio.Mobile.ViewModels;
using TalveVio.Mobile.ViewModels.Account;
using TalveVio.Mobile.Views.Account;
using Xamarin.Forms;
using Xunit;

namespace TalveVio.Tests.App
{
    /// <summary>
    /// The user's account: signing in by email or phone, the password, the profile, signing out,
    /// staying signed in and deleting the account.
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
        public void EmailSignInShowsTheServersRefusalThenSignsTheUserIn()
        {
            var signIn = app.OpenSignIn();
            app.OnUi(() =>
            {
                signIn.Email = Seed.ReaderEmail;
                signIn.Password = "not-the-password";
            });
            // The first try uses a wrong password, so the server's refusal must appear as a
            // message with exactly this text before the right password is tried.
            app.Execute(signIn.LoginCommand);
            app.CloseMessage("The email or password is wrong.");

            app.OnUi(() => signIn.Password = Seed.ReaderPassword);
            app.Execute(signIn.LoginCommand);

            // Success means the sign-in view model can no longer be found and the home page shows
            // the seeded reader's full name; the shelf wait then shows that the signed-in user's
            // books were fetched.
            app.WaitUntil(() => app.ViewModel<SignInViewModel>() == null && app.ViewModel<HomeViewModel>()?.CurrentUserFullName == "Hana Girma", "the user is signed in");
            var shelf = app.Resolve<ShelfViewModel>();
            app.WaitUntil(() => shelf.BooksInShelf.Any(x => x.Id == Seed.SaltRoad), "the user's shelf");
        }

        [Fact]
        public async Task PhoneSignInTakesTheTextedCode()
        {
            var signIn = app.OpenSignIn();
            app.OnUi(() => signIn.PhoneNumber = Seed.ReaderPhone);

            // The send command runs inside the WithCodeAsync callback so that the code texted to
            // this phone is captured; the callback returns a finished task because app.Execute is
            // called without awaiting.
            var (_, code) = await app.Server.WithCodeAsync(Seed.ReaderPhone, () =>
            {
                app.Execute(signIn.SendPinCommand);
                return Task.FromResult(true);
            });
            app.WaitUntil(() => signIn.IsPinSent, "the PIN boxes show");
            var verify = app.ButtonFor(signIn.VerifyPinCommand);
            // The first PIN box is reached through the page: the verify button's parent
            // StackLayout holds a single ConfirmationPinEntryView, and its Entry named Pin1 is
            // looked up by name.
            var firstBox = app.OnUi(() => ((StackLayout)verify.Parent).Children.OfType<ConfirmationPinEntryView>().Single().FindByName<Entry>("Pin1"));
            // A leading space plus the code typed into the first box must leave that box empty and
            // put only the first five characters into Pin; for a code of 123456, Pin would read
            // 12345.
            app.OnUi(() => firstBox.Text = " " + code);
            Assert.Equal(("", code.Substring(0, 5)), app.OnUi(() => (firstBox.Text, signIn.Pin)));
            // The bare code in the same box must then give Pin the whole code.
            app.OnUi(() => firstBox.Text = code);
            Assert.Equal(code, app.OnUi(() => signIn.Pin));
            app.Execute(signIn.VerifyPinCommand);

            app.WaitUntil(() => app.ViewModel<SignInViewModel>() == null && app.ViewModel<HomeViewModel>()?.CurrentUserFullName == "Hana Girma", "the user is signed in");
        }

        [Fact]
        public async Task ForgottenPasswordIsResetForAKnownEmailOnly()
        {
            var signIn = app.OpenSignIn();
            app.OnUi(() => signIn.Email = Seed.ReaderEmail);

            // A code captured for the seeded email shows that a reset was started; an unknown
            // address must instead bring up the error message.
            var (_, code) = await app.Server.WithCodeAsync(Seed.ReaderEmail, () =>
            {
                app.Execute(signIn.ForgotPasswordCommand);
                return Task.FromResult(true);
            });

            Assert.NotNull(code);
            app.CloseMessage(AppResources.fp_form_success_message);
            app.OnUi(() => signIn.Email = "nobody@talvevio.test");
            app.Execute(signIn.ForgotPasswordCommand);
            app.CloseMessage(AppResources.fp_form_error_message);
        }

        [Fact]
        public async Task PasswordIsChangedWithTheOldOne()
        {
            // SignInNewUserAsync returns the new user's email; the old password that succeeds
            // below is AppFixture.NewUserPassword.
            var email = await app.SignInNewUserAsync();
            var service = app.Resolve<IChangePasswordService>();

            // The service is called directly with a null first argument. A wrong old password must
            // fail with the server's exact text, the right one must succeed, and the new password
            // must then sign in.
            var wrong = await service.ChangePasswordAsync(null, new PasswordChangeRequest { OldPassword = "guess-1234", NewPassword = "Second-pass2" });
            var changed = await service.ChangePasswordAsync(null, new PasswordChangeRequest { OldPassword = AppFixture.NewUserPassword, NewPassword = "Second-pass2" });

            Assert.Equal((false, "The old password is wrong."), (wrong.Succeeded, wrong.Error));
            Assert.True(changed.Succeeded);
            Assert.True((await app.Resolve<IAuthenticationService>().LoginAsync(email, "Second-pass2")).Succeeded);
        }

        [Fact]
        public async Task EditedProfileIsSavedAndItsNameAndCurrencyUsed()
        {
            await app.SignInNewUserAsync();
            // The currency chosen is always the one not already set, so saving has to change it: a
            // stored ETB gives USD, and anything else gives ETB.
            var currency = app.Resolve<ISettingService>()["currency"] as string == "ETB" ? "USD" : "ETB";
            var profile = app.OpenProfile();

            app.OnUi(() =>
            {
                profile.UserFullName.Value = "Abel Kassa";
                profile.IsCurrencyETBSelected = currency == "ETB";
                profile.IsCurrencyUSDSelected = currency == "USD";
                profile.IsLanguageAmharicSelected = true;
            });
            app.SaveProfile(profile);

            // The name is checked on the home page, the currency in the settings, and all three
            // values in the profile the service returns, where the language reads Amharic.
            var home = app.ShowHome();
            Assert.Equal("Abel Kassa", app.OnUi(() => home.CurrentUserFullName));
            Assert.Equal(currency, app.Resolve<ISettingService>()["currency"]);
            var saved = await app.Resolve<IUserProfileService>().GetUserProfileAsync();
            Assert.Equal(("Abel Kassa", currency, "Amharic"), (saved.FullName, saved.Currency, saved.Language));
        }

        [Fact]
        public async Task SignOutForgetsTheUserAndTheirShelf()
        {
            app.SignIn(Seed.ReaderEmail, Seed.ReaderPassword);
            var shelf = app.Resolve<ShelfViewModel>();
            app.WaitUntil(() => shelf.BooksInShelf.Any(x => x.Id == Seed.SaltRoad), "the user's shelf");
            var settings = app.OpenSettings();

            app.Execute(settings.SignOutCommand);
            // Sign-out asks for confirmation, and the button with the resource OK label is the one
            // chosen.
            app.Answer(AppResources.setting_logout_Ok_label);

            // Both the settings flag and the in-memory shelf must clear, and the repository check
            // below shows that the local shelf database lost the book too.
            app.WaitUntil(() => !settings.IsUserLoggedIn && shelf.BooksInShelf.Count == 0, "the user and the shelf are gone");
            var home = app.ShowHome();
            Assert.Equal((false, string.Empty), app.OnUi(() => (home.IsUserLoggedIn, home.CurrentUserFullName)));
            Assert.False(await app.Resolve<IEBookShelfRepositoryService>().CheckBookExistsInShelfAsync(Seed.SaltRoad));
        }

        [Fact]
        public async Task ExpiredAccessTokenIsRefreshedAndTheShelfStillLoads()
        {
            app.SignIn(Seed.ReaderEmail, Seed.ReaderPassword);
            // The server gives an expired access token with its refresh token for the reader;
            // putting both into settings forces the next shelf call to refresh first.
            var expired = await app.Server.ExpiredTokensAsync(Seed.ReaderEmail);
            var settings = app.Resolve<ISettingService>();
            settings.AuthAccessToken = expired.AccessToken;
            settings.AuthRefreshToken = expired.RefreshToken;
            var shelf = app.Resolve<ShelfViewModel>();

            app.Execute(shelf.RefreshShelfCommand);

            app.WaitUntil(() => !shelf.IsRefreshingShelf, "the shelf refreshes");
            Assert.True(app.OnUi(() => shelf.IsUserLoggedIn));
            Assert.True(app.Resolve<IAuthenticationService>().IsAuthTokenValid());
            // A different refresh token in settings shows that a refresh actually ran.
            Assert.NotEqual(expired.RefreshToken, settings.AuthRefreshToken);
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
                // The three confirmations are set and AgreeAndContinueCommand is run directly, all
                // in one UI call, before the email is filled in.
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

            // The account counts as deleted when the deletion page is gone and settings show no
            // signed-in user; the old password must then fail, while new arrivals still list
            // without an account.
            app.WaitUntil(() => app.ViewModel<DeleteAccountViewModel>() == null && app.ViewModel<SettingViewModel>()?.IsUserLoggedIn == false, "the account is deleted");
            Assert.False((await app.Resolve<IAuthenticationService>().LoginAsync(email, AppFixture.NewUserPassword)).Succeeded);
            var home = app.ShowHome();
            Assert.True(app.OnUi(() => home.NewArrivalBooks.Count > 0));
        }
    }
}
