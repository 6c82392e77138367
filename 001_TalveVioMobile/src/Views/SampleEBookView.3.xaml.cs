using Lottie.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SampleEBookView : ContentPage
    {
        /// <summary>
        /// Later children draw on top; the overlay passes taps through, except on the header and
        /// footer.
        /// </summary>
        private void InitializeComponent()
        {
            webview = new ReaderWebView();

            var backButton = new Button
            {
                Text = "Back",
                VerticalOptions = LayoutOptions.Center
            };
            backButton.SetBinding(Button.CommandProperty, "GoBackCommand");

            var headerTitle = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            headerTitle.SetBinding(Label.TextProperty, "CurrentEbook.Title");

            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White,
                Padding = new Thickness(10),
                Children = { backButton, headerTitle }
            };

            var footerTitle = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            footerTitle.SetBinding(Label.TextProperty, "CurrentEbook.Title");

            var footer = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(10),
                Children = { footerTitle }
            };

            var headerAndFooter = new Grid
            {
                InputTransparent = true,
                CascadeInputTransparent = false,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            headerAndFooter.Children.Add(header, 0, 0);
            headerAndFooter.Children.Add(footer, 0, 2);
            headerAndFooter.SetBinding(IsVisibleProperty, "IsHeaderAndFooterOpen");

            AnimationView = new AnimationView
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 150,
                HeightRequest = 150
            };
            AnimationView.SetBinding(IsVisibleProperty, "IsLoadingEbook");

            var loadingLayer = new Grid
            {
                BackgroundColor = Color.White,
                Children = { AnimationView }
            };
            loadingLayer.SetBinding(IsVisibleProperty, "IsLoadingEbook");

            Content = new Grid
            {
                Children = { webview, headerAndFooter, loadingLayer }
            };
        }
    }
}
