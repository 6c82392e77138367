// Stand-in for Prism (not the real library): navigation over real Xamarin.Forms pages. Each page
// made through navigation gets its own service, which navigates from that page.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public class PageNavigationService : INavigationService
    {
        private readonly IContainerProvider container;

        /// <summary>
        /// Set while a service pops a page itself, so that its pops are told to the view models once.
        /// </summary>
        private static bool popping;

        public PageNavigationService(IContainerProvider container)
        {
            this.container = container;
        }

        /// <summary>
        /// The page, or the view inside a page, that this service navigates from. Unset, it
        /// navigates from the page the user sees.
        /// </summary>
        public BindableObject Owner { get; set; }

        protected Page SourcePage => PageUtilities.GetPage(Owner as Element) ?? (Owner as Page) ?? PageUtilities.GetVisiblePage();

        public async Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null)
        {
            try
            {
                var page = SourcePage;
                var backParameters = WithMode(parameters, NavigationMode.Back);
                popping = true;
                try
                {
                    if (!await PopAsync(page).ConfigureAwait(true))
                    {
                        return new NavigationResult { Success = false };
                    }
                }
                finally
                {
                    popping = false;
                }
                NavigatedBack(page, backParameters);
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                return Failed(ex);
            }
        }

        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            try
            {
                var newParameters = WithMode(parameters, NavigationMode.New);
                var segments = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                if (name.StartsWith("/"))
                {
                    var previous = PageUtilities.GetVisiblePage();
                    var pages = await CreatePagesAsync(segments).ConfigureAwait(true);
                    Application.Current.MainPage = pages[0];
                    if (previous != null)
                    {
                        PageUtilities.OnNavigatedFrom(previous, newParameters);
                    }
                    PageUtilities.OnNavigatedTo(pages[0], newParameters);
                    return new NavigationResult { Success = true };
                }

                var source = SourcePage;
                var replacesSource = false;
                while (segments.Count > 0 && segments[0] == "..")
                {
                    replacesSource = true;
                    segments.RemoveAt(0);
                }
                var target = (await CreatePagesAsync(segments).ConfigureAwait(true))[0];
                await PushAsync(source, target, useModalNavigation, animated).ConfigureAwait(true);
                if (replacesSource)
                {
                    PageUtilities.GetNavigationPage(source)?.Navigation.RemovePage(TopLevelPage(source));
                }
                PageUtilities.OnNavigatedFrom(source, newParameters);
                PageUtilities.OnNavigatedTo(target, newParameters);
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                return Failed(ex);
            }
        }

        /// <summary>
        /// Makes the page registered under a key, through the container, with its own navigation
        /// service; a page that doesn't say otherwise gets its view model.
        /// </summary>
        internal Page CreatePage(string key)
        {
            var navigationService = (PageNavigationService)container.Resolve(typeof(INavigationService));
            var page = (Page)container.Resolve(PageRegistry.GetPageType(key), (typeof(INavigationService), navigationService));
            navigationService.Owner = page;
            if (ViewModelLocator.GetAutowireViewModel(page) == null)
            {
                ViewModelLocator.SetAutowireViewModel(page, true);
            }
            PageUtilities.ApplyPageLifecycle(page);
            if (page is NavigationPage navigationPage)
            {
                navigationPage.Popped += (sender, e) => OnSystemPopped(e.Page);
            }
            return page;
        }

        /// <summary>
        /// A page that the system popped (the back button), not a service: its view models are
        /// told as for going back.
        /// </summary>
        internal static void OnSystemPopped(Page page)
        {
            if (!popping)
            {
                NavigatedBack(page, WithMode(null, NavigationMode.Back));
            }
        }

        /// <summary>
        /// Tells the page left, and the page the user sees again, that the user went back.
        /// </summary>
        private static void NavigatedBack(Page page, INavigationParameters backParameters)
        {
            PageUtilities.OnNavigatedFrom(page, backParameters);
            PageUtilities.OnNavigatedTo(PageUtilities.GetVisiblePage(), backParameters);
        }

        protected virtual async Task<bool> PopAsync(Page page)
        {
            var navigationPage = PageUtilities.GetNavigationPage(page);
            var modalStack = Application.Current.MainPage?.Navigation.ModalStack ?? new List<Page>();
            if (navigationPage != null && navigationPage.Navigation.NavigationStack.Count > 1 && navigationPage.CurrentPage == TopLevelPage(page))
            {
                await navigationPage.PopAsync().ConfigureAwait(true);
                return true;
            }
            if (modalStack.Count > 0 && (modalStack.Last() == TopLevelPage(page) || modalStack.Last() == navigationPage))
            {
                await Application.Current.MainPage.Navigation.PopModalAsync().ConfigureAwait(true);
                return true;
            }
            return false;
        }

        protected virtual async Task PushAsync(Page source, Page target, bool? useModalNavigation, bool animated)
        {
            var navigationPage = PageUtilities.GetNavigationPage(source);
            if (useModalNavigation == true || navigationPage == null)
            {
                await (Application.Current.MainPage ?? source).Navigation.PushModalAsync(target, animated).ConfigureAwait(true);
            }
            else
            {
                await navigationPage.PushAsync(target, animated).ConfigureAwait(true);
            }
        }

        private static NavigationResult Failed(Exception ex)
        {
            Console.Error.WriteLine($"[Prism] navigation failed: {ex}");
            return new NavigationResult { Success = false, Exception = ex };
        }

        /// <summary>
        /// The page itself, or the tabbed page that holds it as a tab: what sits on a navigation
        /// or modal stack.
        /// </summary>
        private static Page TopLevelPage(Page page)
        {
            return page.Parent is TabbedPage tabbedPage ? tabbedPage : page;
        }

        private static NavigationParameters WithMode(INavigationParameters parameters, NavigationMode mode)
        {
            var navigationParameters = parameters as NavigationParameters ?? new NavigationParameters();
            if (parameters != null && !(parameters is NavigationParameters))
            {
                foreach (var parameter in parameters)
                {
                    navigationParameters.Add(parameter.Key, parameter.Value);
                }
            }
            navigationParameters.Mode = mode;
            return navigationParameters;
        }

        /// <summary>
        /// Makes the pages of a path; each one after a navigation page is pushed into it.
        /// </summary>
        private async Task<List<Page>> CreatePagesAsync(List<string> segments)
        {
            var pages = segments.Select(CreatePage).ToList();
            for (int i = 1; i < pages.Count; i++)
            {
                if (!(pages[i - 1] is NavigationPage navigationPage))
                {
                    throw new NotSupportedException($"'{segments[i]}' can only follow a navigation page.");
                }
                await navigationPage.PushAsync(pages[i], false).ConfigureAwait(true);
            }
            return pages;
        }
    }
}
