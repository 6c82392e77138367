/*
 * A XAML page that turns on full-screen UI through an injected IFullScreenUI while shown, and
 * turns it off when it disappears.
 */
using TalveVio.Mobile.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RequiredSettingsView : ContentPage
    {
        private readonly IFullScreenUI fullScreenUI;
        public RequiredSettingsView(IFullScreenUI fullScreenUI)
        {
            InitializeComponent();
            this.fullScreenUI = fullScreenUI;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Paired with the exit in OnDisappearing, so full-screen mode stays active only while
            // this page is on screen.
            fullScreenUI.EnterFullScreenUI();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            fullScreenUI.ExitFullScreenUI();
        }
    }
}
