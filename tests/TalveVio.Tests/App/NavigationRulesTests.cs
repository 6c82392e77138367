/*
 * Walks one signed-in buyer through the navigation paths in a fixed order, since each step starts
 * from the page the previous step left. The order is the store tab, the shelf, a pushed detail
 * page, its replacement by the author page, back, then the modal reader and back. Stacks are read
 * from the navigation of Application.Current.MainPage, a NavigationPage whose root is RootView, so
 * pushed pages show in NavigationStack and modal pages in ModalStack.
 */
using System.Linq;
using TalveVio.Mobile.ViewModels;
using TalveVio.Mobile.Views;
using Xamarin.Forms;
using Xunit;

namespace TalveVio.Tests.App
{
    /// <summary>
    /// The navigation rules the pages rest on: the app starts on a reset stack, a tab selects its
    /// sibling, pushes carry parameters, readers open modally, "../" replaces the current page,
    /// and back pops the stack the page is on.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class NavigationRulesTests
    {
        private readonly AppFixture app;

        public NavigationRulesTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void PushReplaceModalAndBack()
        {
            app.SignIn(Seed.BuyerEmail, Seed.BuyerPassword);
            app.ShowHome();
            var navigation = app.OnUi(() => Application.Current.MainPage.Navigation);
            Assert.IsType<RootView>(app.OnUi(() => ((NavigationPage)Application.Current.MainPage).RootPage));
            app.Execute(app.ViewModel<HomeViewModel>().GotoStoreCommand);
            app.WaitUntil(() => app.Root.CurrentPage is BookStoreView, "the home page selects its sibling store tab");

            var shelf = app.ShowTab<ShelfViewModel>();
            // The seeded buyer's shelf holds three books; the wait also requires the refresh to
            // have finished before an item is picked from it.
            app.WaitUntil(() => shelf.BooksInShelf.Count == 3 && !shelf.IsRefreshingShelf, "the shelf");
            app.Execute(shelf.OpenEBookDetailCommand, app.OnUi(() => shelf.BooksInShelf.First(x => x.Id == Seed.SaltRoad)));
            app.WaitUntil(() => app.ViewModel<ShelfItemDetailViewModel>()?.CurrentEbook?.Id == Seed.SaltRoad, "the shelf detail with its parameter");
            var detail = app.ViewModel<ShelfItemDetailViewModel>();

            app.Execute(detail.OpenAuthorProfileCommand, app.OnUi(() => detail.CurrentEbook.Authors.First()));
            app.WaitUntil(() => app.ViewModel<AuthorProfileViewModel>()?.Profile != null, "the author replaces the detail");
            // Only RootView and the author page remain, so the author page took the detail page's
            // place instead of stacking on top of it.
            Assert.Equal(new[] { typeof(RootView), typeof(AuthorProfileView) }, app.OnUi(() => navigation.NavigationStack.Select(x => x.GetType()).ToArray()));

            app.Execute(app.ViewModel<AuthorProfileViewModel>().GoBackCommand);
            app.WaitUntil(() => navigation.NavigationStack.Count == 1, "back pops the navigation stack");

            app.Execute(shelf.OpenEBookCommand, app.OnUi(() => shelf.BooksInShelf.First(x => x.Id == Seed.SaltRoad)));
            app.WaitUntil(() => navigation.ModalStack.Count == 1 && navigation.ModalStack[0] is EbookReaderView, "the reader opens modally");
            // The reader goes on the modal stack while the navigation stack keeps only its root
            // page.
            Assert.Equal(1, app.OnUi(() => navigation.NavigationStack.Count));
            app.Execute(app.ViewModel<EbookReaderViewModel>().GoBackCommand);
            app.WaitUntil(() => navigation.ModalStack.Count == 0, "back pops the modal stack");
        }
    }
}
