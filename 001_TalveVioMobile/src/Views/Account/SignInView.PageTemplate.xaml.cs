/*
 * Builds the sign-in page's content template: a fill-height stack holding one content presenter,
 * styled from resources and inset on the bottom safe area.
 */
using TalveVio.Mobile.Core.Effects;
using TalveVio.Mobile.ViewModels.Account;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views.Account
{
    public partial class SignInView : ContentPage  
    {
        private View CreatePageContentTemplate()
        {
            var presenter = new ContentPresenter();
            presenter.SetValue(SafeAreaInsetEffect.InsetsProperty, SafeAreaInsets.Bottom);

            object style = null;
            // The comparison with true also covers a null page Resources, so the lookup then falls
            // back to application resources.
            if (Resources?.TryGetValue("PageContentStyle", out style) != true)
                Application.Current?.Resources?.TryGetValue("PageContentStyle", out style);
            // If neither resource dictionary has the key, style stays null and the presenter is
            // left without an explicit style.
            presenter.Style = (Style)style;

            var layout = new StackLayout
            {
                Spacing = 0d,
                VerticalOptions = LayoutOptions.Fill
            };
            layout.Children.Add(presenter);
            return layout;
        }
    }
}
