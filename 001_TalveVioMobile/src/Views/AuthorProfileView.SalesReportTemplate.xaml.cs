/*
 * Builds the view tree for one sales-report row: a book cover drawn over a blurred copy of itself
 * inside a rounded frame, a sales-count label to its right, and a one-unit divider underneath. All
 * values come from bindings, so the row shows data only once its binding context supplies
 * BookDetail.CoverImageFileUri and FormattedSalesCount.
 */
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Xamarin.Forms;

namespace TalveVio.Mobile.Views;

public partial class AuthorProfileView : ContentPage
{
    private sealed partial class SalesReportTemplate
    {
        /// <summary>
        /// Each call creates a new set of views, so no two rows share controls.
        /// </summary>
        internal object LoadDataTemplate()
        {
            // AspectFill stretches this blurred copy over the whole grid cell, filling the gaps
            // that the AspectFit cover leaves around itself.
            var blurredCover = new CachedImage
            {
                Aspect = Aspect.AspectFill,
                DownsampleToViewSize = true,
                Opacity = 1,
                Transformations = { new BlurredTransformation { Radius = 25 } },
            };
            // OneTime reads the URI once, so a later change to it updates the sharp cover but not
            // this backdrop.
            blurredCover.SetBinding(CachedImage.SourceProperty, new Binding("BookDetail.CoverImageFileUri", BindingMode.OneTime));

            // Phones get 75x120; other idioms get 110x160.
            var cover = new CachedImage
            {
                Aspect = Aspect.AspectFit,
                DownsampleToViewSize = false,
                HeightRequest = Device.Idiom == TargetIdiom.Phone ? 120 : 160,
                VerticalOptions = LayoutOptions.Fill,
                WidthRequest = Device.Idiom == TargetIdiom.Phone ? 75 : 110,
            };
            cover.SetBinding(CachedImage.SourceProperty, new Binding("BookDetail.CoverImageFileUri"));

            // IsClippedToBounds trims both images to the rounded corners.
            var coverFrame = new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                CornerRadius = Device.Idiom == TargetIdiom.Phone ? 4 : 8,
                HorizontalOptions = LayoutOptions.Start,
                IsClippedToBounds = true,
                VerticalOptions = LayoutOptions.Center,
                Content = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    Children =
                    {
                        blurredCover,
                        cover,
                    }
                }
            };

            // The Resources indexer throws if "LabelStyle" is missing, and `as Style` yields null
            // if the entry is not a Style.
            var salesCountLabel = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(Device.Idiom == TargetIdiom.Phone ? 4 : 8),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Style = Application.Current.Resources["LabelStyle"] as Style,
                FontFamily = "Regular",
            };
            salesCountLabel.SetBinding(Label.TextProperty, new Binding("FormattedSalesCount"));
            // The first color is for the light theme and the second for the dark theme; either
            // cast throws if the resource is not a Color.
            salesCountLabel.SetAppThemeColor(
                Label.TextColorProperty,
                (Color)Application.Current.Resources["PrimaryDarkColor"],
                (Color)Application.Current.Resources["PrimaryTextColor"]);

            return new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    new StackLayout
                    {
                        // EndAndExpand on the label pushes the count to the right edge of this
                        // row.
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Children =
                        {
                            coverFrame,
                            salesCountLabel,
                        }
                    },
                    new BoxView
                    {
                        HeightRequest = 1,
                        BackgroundColor = (Color)Application.Current.Resources["PrimaryLightColor"],
                    },
                }
            };
        }
    }
}
