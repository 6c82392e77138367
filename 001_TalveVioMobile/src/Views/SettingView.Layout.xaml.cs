/*
 * Builds the settings page as one scrolling column of tappable text rows, each bound by name to a
 * SettingViewModel command. IsUserLoggedIn swaps the account rows against the sign-in row, and
 * IsLatestVersionInstalled hides the update row.
 */
using TalveVio.Mobile.ViewModels;
using Lottie.Forms;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
    public partial class SettingView : ContentPage
    {
        private AnimationView swipe_left_anim;

        private void InitializeComponent()
        {
            var invertedBool = new InvertedBoolConverter();

            swipe_left_anim = new AnimationView
            {
                HeightRequest = 60,
                WidthRequest = 60,
                HorizontalOptions = LayoutOptions.Center
            };

            var signIn = CreateItem("Sign in", nameof(SettingViewModel.SignInCommand));
            signIn.SetBinding(VisualElement.IsVisibleProperty,
                new Binding(nameof(SettingViewModel.IsUserLoggedIn), converter: invertedBool));

            var account = new StackLayout();
            account.SetBinding(VisualElement.IsVisibleProperty, nameof(SettingViewModel.IsUserLoggedIn));

            var editProfile = CreateItem("Edit profile", nameof(SettingViewModel.EditProfileCommand));
            editProfile.SetBinding(VisualElement.IsVisibleProperty, nameof(SettingViewModel.IsUserLoggedIn));
            account.Children.Add(editProfile);

            var signOut = CreateItem("Sign out", nameof(SettingViewModel.SignOutCommand));
            signOut.SetBinding(VisualElement.IsVisibleProperty, nameof(SettingViewModel.IsUserLoggedIn));
            account.Children.Add(signOut);

            var cacheSize = new Label { Padding = new Thickness(16, 0) };
            cacheSize.SetBinding(Label.TextProperty,
                new Binding(nameof(SettingViewModel.LocalCacheSize), stringFormat: "{0}"));

            var deleteCache = CreateItem("Clear local cache", nameof(SettingViewModel.DeleteLocalCahceCommand));

            var help = CreateItem("Help", nameof(SettingViewModel.ShowHelpCommand));
            var aboutUs = CreateItem("About us", nameof(SettingViewModel.ShowAboutUsCommand));
            var contactUs = CreateItem("Contact us", nameof(SettingViewModel.ContactUsCommand));
            var terms = CreateItem("Terms of service", nameof(SettingViewModel.ShowToSCommand));
            var policy = CreateItem("Privacy policy", nameof(SettingViewModel.ShowPolicyCommand));

            var goToStore = CreateItem("Update available", nameof(SettingViewModel.GoToStoreCommand));
            goToStore.SetBinding(VisualElement.IsVisibleProperty,
                new Binding(nameof(SettingViewModel.IsLatestVersionInstalled), converter: invertedBool));

            var deleteAccount = CreateItem("Delete account", nameof(SettingViewModel.DeleteAccountCommand));
            deleteAccount.SetBinding(VisualElement.IsVisibleProperty, nameof(SettingViewModel.IsUserLoggedIn));

            var links = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center
            };
            links.SetBinding(VisualElement.IsVisibleProperty, nameof(SettingViewModel.IsUserLoggedIn));
            foreach (var link in new[] { GlobalSetting.SocialLinkFacebok, GlobalSetting.SocialLinkInstagram, GlobalSetting.SocialLinkLinkedIn, GlobalSetting.SocialLinkTelegram, GlobalSetting.SocialLinkTwitter, GlobalSetting.SocialLinkYouTube })
            {
                links.Children.Add(CreateItem("•", nameof(SettingViewModel.GotoLinkCommand), link));
            }

            var version = new Label { HorizontalOptions = LayoutOptions.Center };
            version.SetBinding(Label.TextProperty, nameof(SettingViewModel.ApplicationVersion));

            var copyright = new Label { HorizontalOptions = LayoutOptions.Center };
            copyright.SetBinding(Label.TextProperty, nameof(SettingViewModel.CopyrightText));

            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        swipe_left_anim,
                        signIn,
                        account,
                        cacheSize,
                        deleteCache,
                        help,
                        aboutUs,
                        contactUs,
                        terms,
                        policy,
                        goToStore,
                        deleteAccount,
                        links,
                        version,
                        copyright
                    }
                }
            };
        }

        /// <summary>
        /// Each row is a label whose tap runs the bound command with the parameter given, if any.
        /// </summary>
        private static View CreateItem(string text, string commandPath, string parameter = null)
        {
            var label = new Label { Text = text, Padding = new Thickness(16, 12) };
            // A null parameter passes through unchanged; only the social-link rows supply one,
            // their link value.
            var tap = new TapGestureRecognizer { CommandParameter = parameter };
            // Resolved against the inherited BindingContext, so each tap runs the page view
            // model's command.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            label.GestureRecognizers.Add(tap);
            return label;
        }
    }
}
