/*
 * Builds this page's template in code: a title bar above a ContentPresenter for the page's own
 * content. The title bar is a three-column grid holding a back button, a title with a one-line
 * subtitle, and an empty fixed-width column. Its bindings go through the templated parent's
 * BindingContext, so they resolve against the page's view model. Every style, glyph and color is
 * fetched through FindResource, which checks the page's resources before the application's.
 */
using TalveVio.Mobile.Core.Effects;
using Xamarin.Forms;

namespace TalveVio.Mobile.Views
{
    public partial class ShelfItemDetailView : ContentPage
    {
        /// <summary>
        /// Each call creates new views, so trees returned by separate calls share no view
        /// instances.
        /// </summary>
        private object LoadDataTemplate()
        {
            var backIcon = new FontImageSource
            {
                FontFamily = "Material",
                Glyph = (string)FindResource("IconNavBack"),
                Size = Device.Idiom == TargetIdiom.Tablet ? 38 : 32
            };
            // The icon color switches between the two resource colors as the app theme changes
            // between light and dark.
            backIcon.SetOnAppTheme(FontImageSource.ColorProperty, FindResource("NavButtonColorLightTheme"), FindResource("NavButtonColorDarkTheme"));

            var backButton = new ImageButton
            {
                Style = (Style)FindResource("ToolbarButtonStyle"),
                Source = backIcon
            };
            // The TemplatedParent source makes the command come from the page's BindingContext,
            // not the button's own inherited context.
            backButton.SetBinding(ImageButton.CommandProperty, new Binding("BindingContext.GoBackCommand", source: RelativeBindingSource.TemplatedParent));

            var titleLabel = new Label { Style = (Style)FindResource("HeaderLabelStyle") };
            titleLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.CurrentEbook.Title", source: RelativeBindingSource.TemplatedParent));

            var subTitleLabel = new Label
            {
                Style = (Style)FindResource("MediumLabelStyle"),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 1
            };
            // Visibility comes from the label's own Text through the converter fetched by key. It
            // is re-evaluated whenever the subtitle binding below changes that text.
            subTitleLabel.SetBinding(Label.IsVisibleProperty, new Binding(nameof(Label.Text), converter: FindResource("emptyLabelInvisibleConverter") as IValueConverter, source: RelativeBindingSource.Self));
            subTitleLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.CurrentEbook.SubTitle", source: RelativeBindingSource.TemplatedParent));

            var titleView = new Grid
            {
                Style = (Style)FindResource("DefaultTitleViewStyle"),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                Children =
                {
                    { backButton, 0, 0 },
                    {
                        new StackLayout
                        {
                            Orientation = StackOrientation.Vertical,
                            Children =
                            {
                                titleLabel,
                                subTitleLabel
                            }
                        }, 1, 0
                    },
                    {
                        new Grid
                        {
                            // This empty grid only reserves width in the right Auto column: 128 on
                            // tablets, 64 otherwise.
                            Padding = Device.Idiom == TargetIdiom.Tablet ? new Thickness(8, 0) : new Thickness(4, 0),
                            WidthRequest = Device.Idiom == TargetIdiom.Tablet ? 128 : 64
                        }, 2, 0
                    }
                }
            };
            // Only the top inset goes to the title bar, and only the bottom inset goes to the
            // content below.
            titleView.SetValue(SafeAreaInsetEffect.InsetsProperty, SafeAreaInsets.Top);

            var pageContent = new ContentPresenter
            {
                Style = (Style)FindResource("PageContentStyle"),
            };
            pageContent.SetValue(SafeAreaInsetEffect.InsetsProperty, SafeAreaInsets.Bottom);

            // Zero spacing places the content directly under the title bar.
            return new StackLayout
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    titleView,
                    pageContent
                }
            };
        }

        private object FindResource(string key)
        {
            // A key found in the page's resources takes precedence over the application's.
            if (Resources.TryGetValue(key, out var value))
                return value;
            // Starts as null because the null-conditional chain below may skip TryGetValue
            // entirely. A key found nowhere therefore returns null.
            object appValue = null;
            Application.Current?.Resources?.TryGetValue(key, out appValue);
            return appValue;
        }
    }
}
