// Stand-in for Prism (not the real library): selecting a sibling tab by its navigation key.
using System.Linq;
using System.Threading.Tasks;
using Prism.Common;
using Xamarin.Forms;

namespace Prism.Navigation.TabbedPages
{
    public static class TabbedPageNavigationExtensions
    {
        /// <summary>
        /// Selects the tab, of the tabbed page that holds this service's page, whose page is the
        /// one registered under the name.
        /// </summary>
        public static Task<INavigationResult> SelectTabAsync(this INavigationService navigationService, string name, INavigationParameters parameters = null)
        {
            var page = (navigationService as PageNavigationService)?.Owner as Element;
            Element element = PageUtilities.GetPage(page) ?? PageUtilities.GetVisiblePage();
            while (element != null && !(element is TabbedPage))
            {
                element = element.Parent;
            }
            var pageType = PageRegistry.GetPageType(name);
            var tabbedPage = element as TabbedPage;
            var tab = tabbedPage?.Children.FirstOrDefault(x => x.GetType() == pageType || (x as NavigationPage)?.RootPage?.GetType() == pageType);
            if (tab == null)
            {
                return Task.FromResult<INavigationResult>(new NavigationResult { Success = false });
            }
            var tabParameters = parameters ?? new NavigationParameters();
            var previous = tabbedPage.CurrentPage;
            tabbedPage.CurrentPage = tab;
            PageUtilities.OnNavigatedFrom(previous, tabParameters);
            PageUtilities.OnNavigatedTo(tab, tabParameters);
            return Task.FromResult<INavigationResult>(new NavigationResult { Success = true });
        }
    }
}
