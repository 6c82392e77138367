// Stand-in for Prism (not the real library): finding pages and telling their view models about
// navigation and appearance.
using System.Linq;
using Prism.AppModel;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Common
{
    public static class PageUtilities
    {
        /// <summary>
        /// The page that holds an element, or the element itself when it is a page.
        /// </summary>
        public static Page GetPage(Element element)
        {
            while (element != null && !(element is Page))
            {
                element = element.Parent;
            }
            return element as Page;
        }

        /// <summary>
        /// The page the user sees: the top popup or modal page, else the main page, followed down
        /// through navigation pages and tabs.
        /// </summary>
        public static Page GetVisiblePage()
        {
            var mainPage = Application.Current?.MainPage;
            var page = Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.LastOrDefault()
                ?? (Page)mainPage?.Navigation.ModalStack.LastOrDefault()
                ?? mainPage;
            return GetCurrentPage(page);
        }

        public static Page GetCurrentPage(Page page)
        {
            while (true)
            {
                switch (page)
                {
                    case NavigationPage navigationPage when navigationPage.CurrentPage != null:
                        page = navigationPage.CurrentPage;
                        break;
                    case TabbedPage tabbedPage when tabbedPage.CurrentPage != null:
                        page = tabbedPage.CurrentPage;
                        break;
                    default:
                        return page;
                }
            }
        }

        public static NavigationPage GetNavigationPage(Page page)
        {
            Element element = page;
            while (element != null && !(element is NavigationPage))
            {
                element = element.Parent;
            }
            return element as NavigationPage;
        }

        /// <summary>
        /// Tells the view models of a page and of its tabs when the page appears or disappears.
        /// </summary>
        public static void ApplyPageLifecycle(Page page)
        {
            page.Appearing += (sender, e) => (page.BindingContext as IPageLifecycleAware)?.OnAppearing();
            page.Disappearing += (sender, e) => (page.BindingContext as IPageLifecycleAware)?.OnDisappearing();
            if (page is TabbedPage tabbedPage)
            {
                foreach (var child in tabbedPage.Children)
                {
                    ApplyPageLifecycle(child);
                }
            }
        }

        public static void OnNavigatedFrom(Page page, INavigationParameters parameters)
        {
            ForPageAndCurrentChildren(page, x => (x.BindingContext as INavigatedAware)?.OnNavigatedFrom(parameters));
        }

        public static void OnNavigatedTo(Page page, INavigationParameters parameters)
        {
            ForPageAndCurrentChildren(page, x => (x.BindingContext as INavigatedAware)?.OnNavigatedTo(parameters));
        }

        private static void ForPageAndCurrentChildren(Page page, System.Action<Page> action)
        {
            while (page != null)
            {
                action(page);
                var child = page is NavigationPage navigationPage ? navigationPage.CurrentPage : (page as TabbedPage)?.CurrentPage;
                page = child == page ? null : child;
            }
        }
    }
}
