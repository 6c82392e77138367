// Stand-in for Rg.Plugins.Popup.Services.PopupNavigation (not the real library): the shared
// popup navigation.
namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImplementation();
    }
}
