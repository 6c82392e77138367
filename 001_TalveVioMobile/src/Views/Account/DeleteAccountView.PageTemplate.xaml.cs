/*
 * Builds the page's control template, a zero-spacing stack holding one content presenter whose
 * style comes from the page's or the application's resources and which carries a bottom safe-area
 * inset.
 */
using TalveVio.Mobile.Core.Effects;
using TalveVio.Mobile.ViewModels.Account;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views.Account
{
    public partial class DeleteAccountView : ContentPage
    {
        private ControlTemplate CreatePageTemplate()
        {
            return new ControlTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.Fill
                };

                var presenter = new ContentPresenter
                {
                    Style = FindStyle("PageContentStyle")
                };
                // Sets the inset through an attached property on the presenter, passing only the
                // bottom edge.
                presenter.SetValue(SafeAreaInsetEffect.InsetsProperty, SafeAreaInsets.Bottom);

                layout.Children.Add(presenter);
                return layout;
            });
        }

        private Style FindStyle(string key)
        {
            // Page resources win over application resources. A found value that isn't a Style
            // returns null rather than falling through to the application lookup.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value as Style;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value as Style;
            }

            return null;
        }
    }
}
