/*
 * Builds the page's control template in code: a header row with a back button, a title and a
 * fixed-width trailing area, stacked above a ContentPresenter that shows the page's own Content.
 * The constructor runs InitializeComponent before assigning the template, so resources declared in
 * the XAML exist when the template factory reads them. GetResource resolves every style, glyph and
 * colour, looking in the page's dictionary first and then the application's.
 */
using TalveVio.Mobile.Converters;
using TalveVio.Mobile.Core.Effects;
using TalveVio.Mobile.Resx;
using TalveVio.Mobile.ViewModels.Account;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserProfileView : ContentPage
    {
        public UserProfileView()
        {
            this.InitializeComponent();
            ControlTemplate = new ControlTemplate(CreatePageTemplate);
        }

        private View CreatePageTemplate()
        {
            // Drives three sizes below: the icon is 38 or 32, the trailing padding is 8 or 4, and
            // the trailing width is 128 or 64.
            var isTablet = Device.Idiom == TargetIdiom.Tablet;

            var root = new StackLayout
            {
                Spacing = 0d,
                VerticalOptions = LayoutOptions.Fill
            };

            var header = new Grid
            {
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,*,Auto"),
                Style = (Style)GetResource("DefaultTitleViewStyle")
            };
            // The header takes the top safe-area inset and the content takes the bottom one, so
            // together they cover both edges.
            header.SetValue(SafeAreaInsetEffect.InsetsProperty, SafeAreaInsets.Top);

            var backIcon = new FontImageSource
            {
                FontFamily = "Material",
                Glyph = (string)GetResource("IconNavBack"),
                Size = isTablet ? 38d : 32d
            };
            backIcon.SetAppThemeColor(
                FontImageSource.ColorProperty,
                (Color)GetResource("NavButtonColorLightTheme"),
                (Color)GetResource("NavButtonColorDarkTheme"));

            var backButton = new ImageButton
            {
                Style = (Style)GetResource("ToolbarButtonStyle"),
                Source = backIcon
            };
            Grid.SetColumn(backButton, 0);
            // TemplateBinding resolves against the templated page, so the command comes from the
            // page's BindingContext rather than the header's.
            backButton.SetBinding(ImageButton.CommandProperty, new TemplateBinding("BindingContext.GoBackCommand"));
            header.Children.Add(backButton);

            var titleLabel = new Label
            {
                Style = (Style)GetResource("HeaderLabelStyle"),
                Text = AppResources.up_profile_edit_header
            };
            Grid.SetColumn(titleLabel, 1);
            header.Children.Add(titleLabel);

            // Has no children; it only reserves width at the right edge.
            var trailingArea = new Grid
            {
                Padding = isTablet ? new Thickness(8, 0) : new Thickness(4, 0),
                WidthRequest = isTablet ? 128d : 64d
            };
            Grid.SetColumn(trailingArea, 2);
            header.Children.Add(trailingArea);

            root.Children.Add(header);

            // Marks where the page's Content is placed inside this template.
            var content = new ContentPresenter
            {
                Style = (Style)GetResource("PageContentStyle")
            };
            content.SetValue(SafeAreaInsetEffect.InsetsProperty, SafeAreaInsets.Bottom);
            root.Children.Add(content);

            return root;
        }

        private object GetResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // Only the page and the application are searched, and a key missing from both is not
            // handled here.
            return Application.Current.Resources[key];
        }
    }
}
