/*
 * Builds the data templates for the book store page's audio book list: a themed Lottie loading
 * spinner tied to the view model's audio book loading flag and sized for phone or tablet, plus a
 * list cell that wraps the book store item template.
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
        private DataTemplate CreateAudioBooksLoadingTemplate()
        {
            return new DataTemplate(() =>
            {
                var spinner = new AnimationView();
                // Both bindings read the same flag, so the spinner is shown and enabled only while
                // audio books load.
                spinner.SetBinding(IsEnabledProperty, nameof(BookStoreViewModel.IsLoadingAudioBooks));
                spinner.SetBinding(IsVisibleProperty, nameof(BookStoreViewModel.IsLoadingAudioBooks));
                spinner.SetOnAppTheme(AnimationView.AnimationProperty, "spinner_light.json", "spinner_dark.json");
                ApplyIdiomSize(spinner);
                return spinner;
            });
        }

        private DataTemplate CreateBookStoreItemTemplate()
        {
            return new DataTemplate(() => new ViewCell { View = new BookStoreItemTemplate() });
        }

        /// <summary>
        /// Only phones and tablets get a size; other idioms keep their default size requests.
        /// </summary>
        private static void ApplyIdiomSize(VisualElement element)
        {
            if (Device.Idiom == TargetIdiom.Phone)
            {
                element.HeightRequest = 50;
                element.WidthRequest = 50;
            }
            else if (Device.Idiom == TargetIdiom.Tablet)
            {
                element.HeightRequest = 75;
                element.WidthRequest = 75;
            }
        }
    }
}
