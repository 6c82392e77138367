using System;
using System.Linq;
using System.Threading.Tasks;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Services.Remote;
using Xunit;

namespace TalveVio.Tests.Remote
{
    /// <summary>
    /// Phone sign-in and sign-up with texted codes (read from the server's console), the profile,
    /// and account deletion.
    /// </summary>
    [Collection(ServerCollection.Name)]
    public class PhoneAndAccountTests
    {
        private readonly AppServices app = new AppServices();
        private readonly BookServerFixture server;

        public PhoneAndAccountTests(BookServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task PhoneSignInTakesTheTextedCode()
        {
            Assert.False(await app.OtpLogin.RequestLoginCodeAsync("+251900000000"));
            var (sent, code) = await server.WithCodeAsync(Seed.ReaderPhone, () => app.OtpLogin.RequestLoginCodeAsync(Seed.ReaderPhone));
            Assert.True(sent);

            var wrong = await app.OtpLogin.ConfirmLoginCodeAsync(Seed.ReaderPhone, ((int.Parse(code) + 1) % 1_000_000).ToString("D6"));
            Assert.False(wrong.Succeeded);
            Assert.Equal("The code is wrong or has expired.", wrong.Message);
            Assert.False(app.Authentication.CheckLoginStatus());

            var login = await app.OtpLogin.ConfirmLoginCodeAsync(Seed.ReaderPhone, code);
            Assert.True(login.Succeeded);
            Assert.Equal("Hana Girma", app.Settings.CurrentUserFullName);
            Assert.True(app.Authentication.IsAuthTokenValid());
        }

        [Fact]
        public async Task PhoneSignUpCreatesTheAccountAndSignsItIn()
        {
            var phone = "+2519" + Random.Shared.Next(10_000_000, 99_999_999);
            var profile = new UserProfile { FullName = "Selam Tesfaye", PhoneNumber = phone, Country = "Ethiopia", Currency = "ETB", Language = "Amharic" };

            var (sent, code) = await server.WithCodeAsync(phone, () => app.OtpSignup.RequestSignupCodeAsync(profile));
            var login = await app.OtpSignup.ConfirmSignupCodeAsync(phone, code);

            Assert.True(sent);
            Assert.True(login.Succeeded);
            var stored = await app.UserProfile.GetUserProfileAsync();
            Assert.Equal(("Selam Tesfaye", phone, "ETB", "Amharic"), (stored.FullName, stored.PhoneNumber, stored.Currency, stored.Language));
            Assert.True(stored.CanModifyCurrency);
            Assert.False(await app.OtpSignup.RequestSignupCodeAsync(profile));
        }

        [Fact]
        public async Task ProfileChangesUntilAPurchaseLocksTheCurrency()
        {
            await app.NewSignedInUserAsync();
            Assert.True(await app.UserProfile.UpdateUserProfileAsync(new UserProfile { FullName = "Abel Kassa", Country = "Ethiopia", Currency = "ETB", Language = "English" }));
            var session = await app.Checkout.CreateCheckoutSessionAsync(new CreateCheckoutSessionRequest { BookId = Seed.CountingStars, CurrencyType = "ETB" });

            await server.MarkPaidAsync(session.Url.Substring(session.Url.LastIndexOf('/') + 1));

            var profile = await app.UserProfile.GetUserProfileAsync();
            Assert.Equal(("Abel Kassa", "ETB"), (profile.FullName, profile.Currency));
            Assert.False(profile.CanModifyCurrency);
            Assert.False(await app.UserProfile.UpdateUserProfileAsync(new UserProfile { FullName = "Abel Kassa", Currency = "USD" }));
            Assert.Equal("ETB", (await app.UserProfile.GetUserProfileAsync()).Currency);
            Assert.True(await app.BookShelf.CheckBookInUserShelfAsync(Seed.CountingStars));
        }

        [Fact]
        public async Task AccountIsDeletedWithTheCodeSentToIt()
        {
            var email = await app.NewSignedInUserAsync();
            Assert.True(await app.BookShelf.AddFreeBookToShelfAsync(Seed.Beekeeping));
            Assert.False(await app.Account.RequestAccountDeletionAsync("nobody@talvevio.test"));

            var (sent, code) = await server.WithCodeAsync(email, () => app.Account.RequestAccountDeletionAsync(email));
            Assert.True(sent);
            Assert.False(await app.Account.ConfirmAccountDeletionAsync(email, ((int.Parse(code) + 1) % 1_000_000).ToString("D6")));
            Assert.True(await app.Account.ConfirmAccountDeletionAsync(email, code));

            await Assert.ThrowsAsync<WebServiceAuthenticationException>(() => app.BookShelf.GetBookShelfAsync());
            Assert.False((await app.Authentication.LoginAsync(email, "Passw0rd-1")).Succeeded);
        }
    }
}
