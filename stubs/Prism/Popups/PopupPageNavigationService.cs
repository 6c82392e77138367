// Stand-in for Prism.Plugin.Popups (not the real library): navigation that shows popup pages on
// the popup stack and closes them on going back.
using System.Linq;
using System.Threading.Tasks;
using Prism.Ioc;
using Prism.Navigation;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Prism.Plugin.Popups
{
    public class PopupPageNavigationService : PageNavigationService
    {
        public PopupPageNavigationService(IContainerProvider container) : base(container)
        {
        }

        protected override async Task<bool> PopAsync(Page page)
        {
            if (page is PopupPage popupPage && PopupNavigation.Instance.PopupStack.Contains(popupPage))
            {
                await PopupNavigation.Instance.RemovePageAsync(popupPage).ConfigureAwait(true);
                return true;
            }
            return await base.PopAsync(page).ConfigureAwait(true);
        }

        protected override Task PushAsync(Page source, Page target, bool? useModalNavigation, bool animated)
        {
            return target is PopupPage popupPage
                ? PopupNavigation.Instance.PushAsync(popupPage, animated)
                : base.PushAsync(source, target, useModalNavigation, animated);
        }
    }
}
