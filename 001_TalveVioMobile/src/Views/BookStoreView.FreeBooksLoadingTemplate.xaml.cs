/*
 * Supplies a DataTemplate that builds a spinner animation, which is shown and enabled only while
 * the bound IsLoadingFreeBooks value is true.
 */
using TalveVio.Mobile.ViewModels;
using TalveVio.Mobile.Views.Templates;
using Lottie.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
    public partial class BookStoreView : ContentPage
    {
        private static DataTemplate CreateFreeBooksLoadingTemplate()
        {
            return new DataTemplate(() =>
            {
                var animation = new AnimationView();
                // Both bindings use the property name as their path, so the binding context that
                // the template's view receives must expose IsLoadingFreeBooks.
                animation.SetBinding(VisualElement.IsEnabledProperty, nameof(BookStoreViewModel.IsLoadingFreeBooks));
                animation.SetBinding(VisualElement.IsVisibleProperty, nameof(BookStoreViewModel.IsLoadingFreeBooks));
                // The light or dark spinner file is chosen by the current app theme.
                animation.SetOnAppTheme(AnimationView.AnimationProperty, "spinner_light.json", "spinner_dark.json");
                animation.HeightRequest = new OnIdiom<double> { Phone = 50, Tablet = 75 };
                animation.WidthRequest = new OnIdiom<double> { Phone = 50, Tablet = 75 };
                return animation;
            });
        }
    }
}
