using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Rg.Plugins.Popup.Services;
using TalveVio.Mobile.ViewModels;
using TalveVio.Mobile.ViewModels.Account;
using TalveVio.Tests.Remote;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace TalveVio.Tests.App
{
    /// <summary>
    /// The app started as a phone starts it: its MainLauncher activity, pointed at a BookServer,
    /// with the first-run currency already chosen. Tests drive it through its view models on the
    /// UI thread, as taps would.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        private string signedInEmail;

        public AppFixture()
        {
            Server = new BookServerFixture();
            Preferences.Set("currency", "USD");
            Forms.Init(null, null);
            ActivityHost.Launch(ActivityHost.FindMainLauncher(typeof(TalveVio.Mobile.Droid.MainActivity).Assembly));
            WaitUntil(() => ViewModel<HomeViewModel>()?.NewArrivalBooks.Count > 0, "the home page loads");
        }

        public BookServerFixture Server { get; }

        public TabbedPage Root => OnUi(() => PageLifecycle.PagesOnScreen(Application.Current).OfType<TabbedPage>().First());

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
        /// The view model of the page on screen (or of a tab, popup or dialog on it) of that type.
        /// </summary>
        public T ViewModel<T>() where T : class
        {
            return OnUi(() => Elements().Select(x => x.BindingContext).OfType<T>().LastOrDefault());
        }

        public T ShowTab<T>() where T : class
        {
            OnUi(() => Root.CurrentPage = Root.Children.First(x => x.BindingContext is T));
            return ViewModel<T>();
        }

        /// <summary>
        /// Back to the home tab with nothing open over it.
        /// </summary>
        public void ShowHome()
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
            });
            ShowTab<HomeViewModel>();
        }

        /// <summary>
        /// Signs in through the sign-in page, as a user would, after signing out through the
        /// settings page whoever else is signed in.
        /// </summary>
        public void SignIn(string email, string password)
        {
            if (signedInEmail == email)
            {
                return;
            }
            var signIn = OpenSignIn();
            OnUi(() =>
            {
                signIn.Email = email;
                signIn.Password = password;
            });
            Execute(signIn.LoginCommand);
            WaitUntil(() => ViewModel<SignInViewModel>() == null && ViewModel<HomeViewModel>().IsUserLoggedIn, "the user is signed in");
            signedInEmail = email;
        }

        /// <summary>
        /// Opens the sign-in page from the home page, after signing out through the settings page
        /// whoever is signed in.
        /// </summary>
        public SignInViewModel OpenSignIn()
        {
            signedInEmail = null;
            ShowHome();
            var home = ViewModel<HomeViewModel>();
            if (OnUi(() => home.IsUserLoggedIn))
            {
                Execute(home.OpenSettingCommand);
                WaitUntil(() => ViewModel<SettingViewModel>()?.IsUserLoggedIn == true, "the settings page opens");
                Execute(ViewModel<SettingViewModel>().SignOutCommand);
                Answer("OK");
                WaitUntil(() => !home.IsUserLoggedIn, "the user is signed out");
                ShowHome();
            }
            Execute(home.GotoLoginCommand);
            WaitUntil(() => ViewModel<SignInViewModel>() != null, "the sign-in page opens");
            return ViewModel<SignInViewModel>();
        }

        /// <summary>
        /// Presses a button of the dialog on screen, once it shows.
        /// </summary>
        public void Answer(string button)
        {
            WaitUntil(() => Acr.UserDialogs.UserDialogs.Instance.Shown.Any(x => x.Buttons.Contains(button, StringComparer.OrdinalIgnoreCase)), $"a dialog with {button}");
            Acr.UserDialogs.UserDialogs.Instance.Answer(button);
        }

        public void WaitUntil(Func<bool> condition, string what, int seconds = 20)
        {
            var watch = Stopwatch.StartNew();
            while (!OnUi(condition))
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(seconds))
                {
                    Assert.Fail($"Waited {seconds} s for: {what}.");
                }
                Thread.Sleep(50);
            }
        }

        private static IEnumerable<Element> Elements()
        {
            var pages = PageLifecycle.PagesOnScreen(Application.Current).Cast<Element>().Concat(PopupNavigation.Instance.PopupStack);
            return pages.SelectMany(Descendants);
        }

        private static IEnumerable<Element> Descendants(Element element)
        {
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren.SelectMany(Descendants))
            {
                yield return child;
            }
        }
    }
}
