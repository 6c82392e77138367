/*
 * Builds the settings page's control template in code: a three-column title bar above a
 * ContentPresenter that shows the page's own content. The title bar holds a back button, a
 * localized title and a fixed-width spacer. Styles, glyphs and colors come from FindResource,
 * which checks the page's resources before the application's. The back button reaches its command
 * through a template binding, so the command comes from the templated page's binding context.
 */
using TalveVio.Mobile.Core.Effects;
using TalveVio.Mobile.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
    public partial class SettingView : global::Xamarin.Forms.ContentPage
    {
        private View CreatePageTemplateContent()
        {
            var root = new StackLayout
            {
                Spacing = 0d,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var titleBar = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            // The title bar takes only the top safe-area inset, and the content presenter takes
            // the bottom one.
            titleBar.SetValue(SafeAreaInsetEffect.InsetsProperty, SafeAreaInsets.Top);
            titleBar.Style = (Style)FindResource("DefaultTitleViewStyle");

            var backIcon = new FontImageSource
            {
                FontFamily = "Material",
                Glyph = (string)FindResource("IconNavBack"),
                Size = new OnIdiom<double> { Phone = 32d, Tablet = 38d }
            };
            // The icon color follows the app theme, using the light or dark resource value.
            backIcon.SetOnAppTheme<object>(
                FontImageSource.ColorProperty,
                FindResource("NavButtonColorLightTheme"),
                FindResource("NavButtonColorDarkTheme"));

            var backButton = new ImageButton();
            Grid.SetColumn(backButton, 0);
            // A TemplateBinding resolves against the templated page, so GoBackCommand is read from
            // the page's BindingContext, not the button's.
            backButton.SetBinding(ImageButton.CommandProperty, new TemplateBinding("BindingContext.GoBackCommand"));
            backButton.Style = (Style)FindResource("ToolbarButtonStyle");
            backButton.Source = backIcon;
            titleBar.Children.Add(backButton);

            var titleLabel = new Label();
            Grid.SetColumn(titleLabel, 1);
            titleLabel.Style = (Style)FindResource("HeaderLabelStyle");
            titleLabel.Text = AppResources.setting_page_title;
            titleBar.Children.Add(titleLabel);

            var spacer = new Grid();
            // The Auto column takes the spacer's requested width: 64 on a phone, 128 on a tablet.
            Grid.SetColumn(spacer, 2);
            spacer.Padding = new OnIdiom<Thickness> { Phone = new Thickness(4, 0), Tablet = new Thickness(8, 0) };
            spacer.WidthRequest = new OnIdiom<double> { Phone = 64d, Tablet = 128d };
            titleBar.Children.Add(spacer);

            root.Children.Add(titleBar);

            // The page's own content appears here, below the title bar.
            var presenter = new ContentPresenter();
            presenter.SetValue(SafeAreaInsetEffect.InsetsProperty, SafeAreaInsets.Bottom);
            presenter.Style = (Style)FindResource("PageContentStyle");
            root.Children.Add(presenter);

            return root;
        }

        /// <summary>
        /// Returns null when neither the page nor the application has the key, so the casts above
        /// then yield null.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            var appResources = Application.Current?.Resources;
            if (appResources != null && appResources.TryGetValue(key, out value))
                return value;

            return null;
        }
    }
}
