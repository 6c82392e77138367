// Stand-in for Rg.Plugins.Popup.Pages.PopupPage (not the real library): a ContentPage shown over
// the current page through PopupNavigation. No animations.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        // A popup is not a modal page of the application: the back button pops it through
        // PopupNavigation (Popup.SendBackPressed) unless a subclass returns true here.
        protected override bool OnBackButtonPressed() => false;
    }
}
