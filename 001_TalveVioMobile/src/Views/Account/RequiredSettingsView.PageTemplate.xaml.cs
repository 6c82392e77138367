/*
 * Builds a page control template whose content presenter gets safe-area insets on every side and a
 * style found by key, checking the page's resources before the application's.
 */
using TalveVio.Mobile.Core.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views.Account
{
   
    public partial class RequiredSettingsView : ContentPage
    {
        private ControlTemplate CreatePageContentTemplate()
        {
            // The factory runs each time the template is applied, so each use gets its own
            // presenter.
            return new ControlTemplate(() =>
            {
                var presenter = new ContentPresenter();
                presenter.SetValue(SafeAreaInsetEffect.InsetsProperty, SafeAreaInsets.All);
                presenter.Style = FindStyle("PageContentStyle");
                return presenter;
            });
        }

        private Style FindStyle(string key)
        {
            // Page resources are checked first, so a page-level style overrides an
            // application-level one with the same key.
            if (Resources != null && Resources.TryGetValue(key, out var localValue))
            {
                // A resource under this key that is not a Style yields null rather than an
                // exception.
                return localValue as Style;
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
            {
                return appValue as Style;
            }

            return null;
        }
    }
}
