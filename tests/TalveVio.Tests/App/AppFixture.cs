using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism;
using Prism.Ioc;
using Rg.Plugins.Popup.Services;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Resx;
using TalveVio.Mobile.Services;
using TalveVio.Mobile.Services.Remote;
using TalveVio.Mobile.ViewModels;
using TalveVio.Mobile.ViewModels.Account;
using TalveVio.Mobile.ViewModels.Popups;
using TalveVio.Mobile.ViewModels.Store;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace TalveVio.Tests.App
{
    /// <summary>
    /// The app started fresh as a phone starts it: its MainLauncher activity, pointed at a
    /// BookServer, with no settings. The first run is done as a user does it (Ethiopia is chosen),
    /// and what the start showed is kept for the tests that check it. Tests drive the app through
    /// its view models on the UI thread, as taps would, and take services from its container.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        public const string NewUserPassword = "Passw0rd-1";

        private string signedInEmail;

        public AppFixture()
        {
            Server = new BookServerFixture();
            Forms.Init(null, null);
            ActivityHost.Launch(ActivityHost.FindMainLauncher(typeof(TalveVio.Mobile.Droid.MainActivity).Assembly));
            WaitUntil(() => ViewModel<RequiredSettingsViewModel>() != null || ViewModel<HomeViewModel>() != null, "the first page");
            FirstPage = OnUi(() => PageLifecycle.PagesOnScreen(Application.Current).Last().GetType());
            var required = ViewModel<RequiredSettingsViewModel>();
            if (required != null)
            {
                Execute(required.OpenCountrySelectorCommand);
                WaitUntil(() => ViewModel<CountrySelectorViewModel>() != null, "the country selector");
                var selector = ViewModel<CountrySelectorViewModel>();
                Execute(selector.SearchForCountryCommand, "Ethiopia");
                OnUi(() => selector.SelectedCountry = selector.VisibleCountries.Single());
                Execute(selector.SubmitSelectionCommand);
                WaitUntil(() => required.SelectedCountry?.Name == "Ethiopia", "Ethiopia is chosen");
                Execute(required.SubmitMissingSettingsCommand);
            }
            WaitUntil(() => ViewModel<HomeViewModel>()?.NewArrivalBooks.Count > 0, "the home page loads");
            FirstRunCurrency = Resolve<ISettingService>()["currency"] as string;
            StartStatusBarColor = OnUi(() => ActivityHost.Current.Window.StatusBarColor.ToString());
            UpdateNoticeShown = Within(() => ViewModel<UpdateNotifyerViewModel>() != null, 20);
            if (UpdateNoticeShown)
            {
                Execute(ViewModel<UpdateNotifyerViewModel>().GoBackCommand);
            }
        }

        /// <summary>
        /// The page the fresh app showed first.
        /// </summary>
        public Type FirstPage { get; }

        /// <summary>
        /// The currency setting right after the first run.
        /// </summary>
        public string FirstRunCurrency { get; }

        public TabbedPage Root => OnUi(() => PageLifecycle.PagesOnScreen(Application.Current).OfType<TabbedPage>().First());

        public BookServerFixture Server { get; }

        /// <summary>
        /// The status bar's colour once the first run is done, before the app ever sleeps.
        /// </summary>
        public string StartStatusBarColor { get; }

        /// <summary>
        /// Whether the update notice showed over the root after the first run.
        /// </summary>
        public bool UpdateNoticeShown { get; }

        public void Dispose()
        {
            Server.Dispose();
        }

        public void Execute(ICommand command, object parameter = null)
        {
            OnUi(() => command.Execute(parameter));
        }

        public T OnUi<T>(Func<T> function) => UiThread.Run(function);

        public void OnUi(Action action) => UiThread.Run(action);

        /// <summary>
        /// The service the running app's container gives.
        /// </summary>
        public T Resolve<T>()
        {
            var container = typeof(PrismApplicationBase).GetProperty("Container", BindingFlags.Instance | BindingFlags.NonPublic);
            return OnUi(() => ((IContainerProvider)container.GetValue(Application.Current)).Resolve<T>());
        }

        /// <summary>
        /// The view model of the page on screen (or of a tab, popup or dialog on it) of that type.
        /// </summary>
        public T ViewModel<T>() where T : class
        {
            return OnUi(() => Elements().Select(x => x.BindingContext).OfType<T>().LastOrDefault());
        }

        /// <summary>
        /// The view of that type on screen.
        /// </summary>
        public T View<T>() where T : Element
        {
            return OnUi(() => Elements().OfType<T>().LastOrDefault());
        }

        /// <summary>
        /// Shows the tab of that view model, with nothing open over it.
        /// </summary>
        public T ShowTab<T>() where T : class
        {
            OnUi(() =>
            {
                var navigation = Application.Current.MainPage.Navigation;
                while (navigation.ModalStack.Count > 0)
                {
                    navigation.PopModalAsync(false);
                }
                navigation.PopToRootAsync(false);
                while (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    PopupNavigation.Instance.PopAsync(false);
                }
                Root.CurrentPage = Root.Children.First(x => x.BindingContext is T);
            });
            return ViewModel<T>();
        }

        public HomeViewModel ShowHome() => ShowTab<HomeViewModel>();

        /// <summary>
        /// Opens the settings page from the home page.
        /// </summary>
        public SettingViewModel OpenSettings()
        {
            Execute(ShowHome().OpenSettingCommand);
            WaitUntil(() => ViewModel<SettingViewModel>()?.LocalCacheSize != null, "the settings page");
            return ViewModel<SettingViewModel>();
        }

        /// <summary>
        /// Opens the signed-in user's profile from the settings page, once it has loaded.
        /// </summary>
        public UserProfileViewModel OpenProfile()
        {
            Execute(OpenSettings().EditProfileCommand);
            WaitUntil(() => ViewModel<UserProfileViewModel>()?.UserFullName.Value != null && !ViewModel<UserProfileViewModel>().IsBusy, "the profile");
            return ViewModel<UserProfileViewModel>();
        }

        /// <summary>
        /// Saves the profile page and closes the saved message.
        /// </summary>
        public void SaveProfile(UserProfileViewModel profile)
        {
            Execute(profile.SubmitMissingSettingsCommand);
            CloseMessage(AppResources.Settings_Saved);
            WaitUntil(() => ViewModel<UserProfileViewModel>() == null, "the profile page closes");
        }

        /// <summary>
        /// Chooses the currency on the profile page, as a user would, when the app has another.
        /// </summary>
        public void UseCurrency(string currency)
        {
            if (Resolve<ISettingService>()["currency"] as string == currency)
            {
                return;
            }
            var profile = OpenProfile();
            OnUi(() =>
            {
                profile.IsCurrencyETBSelected = currency == "ETB";
                profile.IsCurrencyUSDSelected = currency == "USD";
            });
            SaveProfile(profile);
        }

        /// <summary>
        /// Finds a book with the store's search bar and opens it.
        /// </summary>
        public T OpenFromSearch<T>(string term, string id) where T : class
        {
            var store = ShowTab<BookStoreViewModel>();
            OnUi(() => store.SearchText = term);
            Execute(store.SearchCommand);
            WaitUntil(() => ViewModel<SearchViewModel>()?.BooksInStore.Any(x => x.Id == id) == true, "the search finds the book");
            var search = ViewModel<SearchViewModel>();
            Execute(search.OpenEBookCommand, OnUi(() => search.BooksInStore.First(x => x.Id == id)));
            WaitUntil(() => ViewModel<T>() != null, "the book opens");
            return ViewModel<T>();
        }

        /// <summary>
        /// Signs a new account up through the app's sign-up service and signs it in on the
        /// sign-in page; gives its email.
        /// </summary>
        public async Task<string> SignInNewUserAsync()
        {
            var email = $"user-{Guid.NewGuid():N}@talvevio.test";
            Assert.Equal(SignUpResponse.Succeeded, await Resolve<ISignUpService>().SignUpUserAsync("Test User", email, NewUserPassword));
            SignIn(email, NewUserPassword);
            return email;
        }

        /// <summary>
        /// Signs in through the sign-in page (opened from the home page, or from My Library), as a
        /// user would, after signing out through the settings page whoever else is signed in, and
        /// waits for the shelf's sign-in refresh.
        /// </summary>
        public void SignIn(string email, string password, bool fromMyLibrary = false)
        {
            if (signedInEmail == email && Resolve<IAuthenticationService>().CheckLoginStatus())
            {
                return;
            }
            var signIn = OpenSignIn(fromMyLibrary);
            OnUi(() =>
            {
                signIn.Email = email;
                signIn.Password = password;
            });
            Execute(signIn.LoginCommand);
            WaitUntil(() => ViewModel<SignInViewModel>() == null && ViewModel<HomeViewModel>().IsUserLoggedIn, "the user is signed in");
            var shelf = Resolve<ShelfViewModel>();
            WaitUntil(() => !shelf.IsBusy && !shelf.IsRefreshingShelf, "the user's shelf loads");
            signedInEmail = email;
        }

        /// <summary>
        /// Opens the sign-in page from the home page (or My Library), after signing out whoever is
        /// signed in.
        /// </summary>
        public SignInViewModel OpenSignIn(bool fromMyLibrary = false)
        {
            SignOut();
            Execute(fromMyLibrary ? ShowTab<ShelfViewModel>().GotoLoginCommand : ShowHome().GotoLoginCommand);
            WaitUntil(() => ViewModel<SignInViewModel>() != null, "the sign-in page opens");
            return ViewModel<SignInViewModel>();
        }

        /// <summary>
        /// Signs out through the settings page whoever is signed in.
        /// </summary>
        public void SignOut()
        {
            signedInEmail = null;
            var home = ShowHome();
            if (OnUi(() => home.IsUserLoggedIn))
            {
                Execute(OpenSettings().SignOutCommand);
                Answer(AppResources.setting_logout_Ok_label);
                WaitUntil(() => !home.IsUserLoggedIn, "the user is signed out");
            }
        }

        /// <summary>
        /// The button on screen that runs the command.
        /// </summary>
        public Button ButtonFor(ICommand command)
        {
            return OnUi(() => Elements().OfType<Button>().First(x => x.Command == command));
        }

        /// <summary>
        /// Closes the message popup once it shows that text.
        /// </summary>
        public void CloseMessage(string text)
        {
            WaitUntil(() => ViewModel<MessagePopupViewModel>()?.MessageText == text, $"the message \"{text}\"");
            Execute(ViewModel<MessagePopupViewModel>().ClosePopupCommand);
        }

        /// <summary>
        /// Presses a button of the dialog on screen, once it shows.
        /// </summary>
        public void Answer(string button)
        {
            WaitUntil(() => Acr.UserDialogs.UserDialogs.Instance.Shown.Any(x => x.Buttons.Contains(button, StringComparer.OrdinalIgnoreCase)), $"a dialog with {button}");
            Acr.UserDialogs.UserDialogs.Instance.Answer(button);
        }

        /// <summary>
        /// Taps each view on screen that shows the text, as a finger would.
        /// </summary>
        public void Tap(string text)
        {
            OnUi(() =>
            {
                foreach (var tap in Elements().OfType<Label>().Where(x => x.Text == text && IsShown(x)).SelectMany(x => x.GestureRecognizers.OfType<TapGestureRecognizer>()).ToList())
                {
                    tap.Command.Execute(tap.CommandParameter);
                }
            });
        }

        /// <summary>
        /// Taps the image button on screen that shows the app's icon of that resource key.
        /// </summary>
        public void TapIcon(string resourceKey)
        {
            OnUi(() =>
            {
                Application.Current.Resources.TryGetValue(resourceKey, out var glyph);
                ((IButtonController)Elements().OfType<ImageButton>().First(x => (x.Source as FontImageSource)?.Glyph == (string)glyph)).SendClicked();
            });
        }

        public void WaitUntil(Func<bool> condition, string what, int seconds = 20)
        {
            if (!Within(condition, seconds))
            {
                Assert.Fail($"Waited {seconds} s for: {what}.");
            }
        }

        private bool Within(Func<bool> condition, int seconds)
        {
            var watch = Stopwatch.StartNew();
            while (!OnUi(condition))
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(seconds))
                {
                    return false;
                }
                Thread.Sleep(50);
            }
            return true;
        }

        private static IEnumerable<Element> Elements()
        {
            var pages = PageLifecycle.PagesOnScreen(Application.Current).Cast<Element>().Concat(PopupNavigation.Instance.PopupStack);
            return pages.SelectMany(Descendants).Distinct();
        }

        private static IEnumerable<Element> Descendants(Element element)
        {
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren.SelectMany(Descendants))
            {
                yield return child;
            }
        }

        private static bool IsShown(Element element)
        {
            for (var item = element; item != null; item = item.Parent)
            {
                if (item is VisualElement visual && !visual.IsVisible)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
