// Stand-in for Prism.Plugin.Popups (not the real library).
using Prism.Ioc;
using Prism.Navigation;

namespace Prism.Plugin.Popups
{
    public static class PopupRegistrationExtensions
    {
        public static IContainerRegistry RegisterPopupNavigationService(this IContainerRegistry registry)
        {
            // Only INavigationService is registered here. The plugin's own method also registers
            // PopupNavigation.Instance as IPopupNavigation.
            return registry.Register(typeof(INavigationService), typeof(PopupPageNavigationService));
        }
    }
}
