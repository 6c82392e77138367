/*
 * Builds a data template for a Lottie spinner that appears while the bound view model reports
 * e-books loading, choosing the animation file by app theme and sizing it by device idiom.
 */
using TalveVio.Mobile.ViewModels;
using TalveVio.Mobile.Views.Templates;
using Lottie.Forms;
using Prism.Navigation;
using Xamarin.Forms;

namespace TalveVio.Mobile.Views
{
    public partial class BookStoreView : ContentPage
    {
        private DataTemplate CreateLoadingSpinnerTemplate()
        {
            return new DataTemplate(() =>
            {
                var spinner = new AnimationView();

                // Both bindings follow the same flag, so the spinner is enabled and visible only
                // while loading.
                spinner.SetBinding(IsEnabledProperty, nameof(BookStoreViewModel.IsLoadingEBooks));
                spinner.SetBinding(IsVisibleProperty, nameof(BookStoreViewModel.IsLoadingEBooks));
                spinner.SetOnAppTheme(AnimationView.AnimationProperty, "spinner_light.json", "spinner_dark.json");

                spinner.HeightRequest = GetSpinnerSize();
                spinner.WidthRequest = GetSpinnerSize();

                return spinner;
            });
        }

        private static double GetSpinnerSize()
        {
            switch (Device.Idiom)
            {
                case TargetIdiom.Phone:
                    return 50;
                case TargetIdiom.Tablet:
                    return 75;
                default:
                    // In Xamarin.Forms, -1 is the default "no explicit request", so other idioms
                    // use the layout's natural size.
                    return -1;
            }
        }
    }
}
