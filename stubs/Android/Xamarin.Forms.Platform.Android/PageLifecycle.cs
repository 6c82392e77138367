// Stand-in for the Android renderers' part in page lifecycle (not the real library): the pages
// on screen - the top modal page or the main page, down through navigation pages and tabs - get
// Appearing, and the ones that leave the screen get Disappearing, whenever navigation changes.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Xamarin.Forms.Platform.Android
{
    public class PageLifecycle
    {
        private readonly global::Xamarin.Forms.Application application;
        private readonly HashSet<Page> watched = new HashSet<Page>();
        private List<Page> shown = new List<Page>();

        public PageLifecycle(global::Xamarin.Forms.Application application)
        {
            this.application = application;
            application.PropertyChanged += OnApplicationPropertyChanged;
            application.ModalPushed += (sender, e) => Update();
            application.ModalPopped += (sender, e) => Update();
            Update();
        }

        /// <summary>
        /// The pages on screen now, outermost first.
        /// </summary>
        public static List<Page> PagesOnScreen(global::Xamarin.Forms.Application application)
        {
            var pages = new List<Page>();
            var page = (Page)application.MainPage?.Navigation.ModalStack.LastOrDefault() ?? application.MainPage;
            while (page != null)
            {
                pages.Add(page);
                page = (page as NavigationPage)?.CurrentPage ?? (page as TabbedPage)?.CurrentPage;
            }
            return pages;
        }

        public void Update()
        {
            var now = PagesOnScreen(application);
            foreach (var page in Enumerable.Reverse(shown).Where(x => !now.Contains(x)))
            {
                page.SendDisappearing();
            }
            foreach (var page in now.Where(x => !shown.Contains(x)))
            {
                Watch(page);
                page.SendAppearing();
            }
            shown = now;
        }

        private void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(global::Xamarin.Forms.Application.MainPage))
            {
                Update();
            }
        }

        private void Watch(Page page)
        {
            if (!watched.Add(page))
            {
                return;
            }
            if (page is NavigationPage navigationPage)
            {
                navigationPage.Pushed += (sender, e) => Update();
                navigationPage.Popped += (sender, e) => Update();
                navigationPage.PoppedToRoot += (sender, e) => Update();
            }
            else if (page is TabbedPage tabbedPage)
            {
                tabbedPage.CurrentPageChanged += (sender, e) => Update();
            }
        }
    }
}
