using System.Threading.Tasks;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Services.Remote;
using Xunit;

namespace TalveVio.Tests.Remote
{
    /// <summary>
    /// Signing in and out, token refresh, sign-up by email and password changes.
    /// </summary>
    [Collection(ServerCollection.Name)]
    public class IdentityTests
    {
        private readonly AppServices app = new AppServices();
        private readonly BookServerFixture server;

        public IdentityTests(BookServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task SignInStoresTheTokensAndSignOutRevokesThem()
        {
            var login = await app.Authentication.LoginAsync(Seed.ReaderEmail, Seed.ReaderPassword);

            Assert.True(login.Succeeded);
            Assert.Equal("Hana Girma", app.Settings.CurrentUserFullName);
            Assert.True(app.Authentication.IsAuthTokenValid());
            var (accessToken, refreshToken) = (app.Settings.AuthAccessToken, app.Settings.AuthRefreshToken);

            await app.Authentication.LogoutAsync();

            Assert.False(app.Authentication.CheckLoginStatus());
            app.Settings.AuthAccessToken = accessToken;
            app.Settings.AuthRefreshToken = refreshToken;
            await Assert.ThrowsAsync<WebServiceAuthenticationException>(() => app.Authentication.RefreshAuthTokenAsync());
            await Assert.ThrowsAsync<WebServiceAuthenticationException>(() => app.BookShelf.GetBookShelfAsync());
        }

        [Fact]
        public async Task WrongPasswordGivesTheServersMessage()
        {
            var login = await app.Authentication.LoginAsync(Seed.ReaderEmail, "not-the-password");

            Assert.False(login.Succeeded);
            Assert.False(login.IsLockedOut);
            Assert.Equal("The email or password is wrong.", login.Message);
            Assert.False(app.Authentication.CheckLoginStatus());
        }

        [Fact]
        public async Task ExpiredAccessTokenIsRefreshedOnceAndTheCallSucceeds()
        {
            var expired = await server.ExpiredTokensAsync(Seed.ReaderEmail);
            app.Settings.AuthAccessToken = expired.AccessToken;
            app.Settings.AuthRefreshToken = expired.RefreshToken;
            Assert.False(app.Authentication.IsAuthTokenValid());

            var shelf = await app.BookShelf.GetBookShelfAsync();

            Assert.Contains(shelf, x => x.Id == Seed.SaltRoad);
            Assert.True(app.Authentication.IsAuthTokenValid());
            Assert.NotEqual(expired.RefreshToken, app.Settings.AuthRefreshToken);
        }

        [Fact]
        public async Task SignUpByEmailAnswersEachOutcome()
        {
            var email = await app.NewSignedInUserAsync();

            Assert.Equal(SignUpResponse.DuplicateEmail, await app.SignUp.SignUpUserAsync("Again", email.ToUpperInvariant(), "Passw0rd-2"));
            Assert.Equal(SignUpResponse.PasswordComplexity, await app.SignUp.SignUpUserAsync("Weak", "weak-" + email, "short"));
            Assert.Equal(SignUpResponse.Failed, await app.SignUp.SignUpUserAsync("No Mail", "not-an-email", "Passw0rd-3"));
            var (sent, code) = await server.WithCodeAsync(email, () => app.SignUp.ResendConfirmationEmail(email));
            Assert.True(sent);
            Assert.NotNull(code);
            Assert.False(await app.SignUp.ResendConfirmationEmail("nobody@talvevio.test"));
        }

        [Fact]
        public async Task PasswordIsChangedWithTheOldOneAndAResetCanBeStarted()
        {
            var email = await app.NewSignedInUserAsync("First-pass1");

            var wrong = await app.ChangePassword.ChangePasswordAsync(null, new PasswordChangeRequest { OldPassword = "guess-1234", NewPassword = "Second-pass2" });
            var changed = await app.ChangePassword.ChangePasswordAsync(null, new PasswordChangeRequest { OldPassword = "First-pass1", NewPassword = "Second-pass2" });

            Assert.False(wrong.Succeeded);
            Assert.Equal("The old password is wrong.", wrong.Error);
            Assert.True(changed.Succeeded);
            await app.Authentication.LogoutAsync();
            Assert.False((await app.Authentication.LoginAsync(email, "First-pass1")).Succeeded);
            Assert.True((await app.Authentication.LoginAsync(email, "Second-pass2")).Succeeded);
            var (started, code) = await server.WithCodeAsync(email, () => app.ForgotPassword.InitResetPasswordAsync(email));
            Assert.True(started);
            Assert.NotNull(code);
            Assert.False(await app.ForgotPassword.InitResetPasswordAsync("nobody@talvevio.test"));
        }
    }
}
