/*
 * Signs up new users through the sign-up form of the sign-in page. OpenSignUp switches the page to
 * sign-up and fills in the name, the email and the shared password. Each test then sends the form
 * and checks the success text, the signed-in home page or the duplicate-email popup. The email or
 * phone is random, so running the tests again against the same server does not hit an existing
 * account.
 */
using System;
using System.Threading.Tasks;
using TalveVio.Mobile.Resx;
using TalveVio.Mobile.ViewModels;
using TalveVio.Mobile.ViewModels.Account;
using Xunit;

namespace TalveVio.Tests.App
{
    /// <summary>
    /// A new user signs up on the sign-in page: by email, by phone with the texted code, and an
    /// email that has an account already is refused.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class SignUpJobsTests
    {
        /// <summary>
        /// One password serves every new account; OpenSignUp sets it as both the password and its
        /// confirmation.
        /// </summary>
        private const string Password = "Lemlem-2024";

        private readonly AppFixture app;

        public SignUpJobsTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void SignUpByEmailShowsTheSuccessTextAndTheAccountSignsIn()
        {
            // A new GUID in N format (32 hex digits with no dashes) keeps the address unique on
            // every run.
            var email = $"new-{Guid.NewGuid():N}@talvevio.test";
            var signUp = OpenSignUp("Lemlem Assefa", email);

            app.Execute(signUp.SignUpCommand);

            // The expected text is the resource format with the new email filled in.
            app.WaitUntil(() => signUp.SignUpMessage == string.Format(AppResources.su_form_success_message, email), "the success text");
            // Signing in with the new account proves that the account was created.
            app.SignIn(email, Password);
        }

        [Fact]
        public async Task SignUpByPhoneSignsTheNewUserInWithTheTextedCode()
        {
            // Random.Next excludes its upper bound, so the suffix is an eight-digit number from
            // 10,000,000 to 99,999,998.
            var phone = "+2519" + Random.Shared.Next(10_000_000, 99_999_999);
            // A null email leaves the phone number as the only contact for this sign-up.
            var signUp = OpenSignUp("Selam Tesfaye", null);
            app.OnUi(() => signUp.PhoneNumber = phone);

            // WithCodeAsync runs the send inside it and returns the code the server texted to that
            // phone; only the code is kept.
            var (_, code) = await app.Server.WithCodeAsync(phone, () =>
            {
                app.Execute(signUp.SendSignUpPinCommand);
                return Task.FromResult(true);
            });
            app.WaitUntil(() => signUp.IsSignUpPinSent, "the PIN boxes show");
            app.OnUi(() => signUp.Pin = code);
            app.Execute(signUp.VerifySignUpPinCommand);

            // The user counts as signed in once the sign-in page is gone and home reports a
            // logged-in user, whose full name must be the one typed.
            app.WaitUntil(() => app.ViewModel<SignInViewModel>() == null && app.ViewModel<HomeViewModel>().IsUserLoggedIn, "the new user is signed in");
            Assert.Equal("Selam Tesfaye", app.OnUi(() => app.ViewModel<HomeViewModel>().CurrentUserFullName));
        }

        [Fact]
        public void SignUpWithAnEmailThatHasAnAccountShowsTheDuplicateText()
        {
            var signUp = OpenSignUp("Hana Again", Seed.ReaderEmail);

            app.Execute(signUp.SignUpCommand);

            // The duplicate email must raise a popup with the duplicate text, which is closed
            // here; SignUpMessage stays null, so no success text is shown.
            app.CloseMessage(AppResources.su_form_failure_message_dup_email);
            Assert.Null(app.OnUi(() => signUp.SignUpMessage));
        }

        private SignInViewModel OpenSignUp(string fullName, string email)
        {
            var signUp = app.OpenSignIn();
            app.Execute(signUp.ToggleSignUpCommand);
            app.OnUi(() =>
            {
                signUp.FullName = fullName;
                signUp.Email = email;
                signUp.Password = signUp.ConfirmPassword = Password;
            });
            return signUp;
        }
    }
}
