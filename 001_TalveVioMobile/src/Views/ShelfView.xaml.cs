/*
 * Binds the bookshelf page in code once its XAML has loaded. It connects the tab bar, four shelf
 * lists, a download animation and a mini player to properties and commands resolved from their
 * binding contexts. All four shelf lists share one refresh command, but each reports its own
 * refreshing flag.
 */
using TalveVio.Mobile.Models;
using TalveVio.Mobile.ViewModels;
using TalveVio.Mobile.Views.Templates;
using Lottie.Forms;
using Sharpnado.Tabs;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShelfView : ContentPage
    {
        public ShelfView()
        {
            ControlTemplate = new ControlTemplate(() => new PageContentTemplate().LoadDataTemplate());
            InitializeComponent();
            // This must run after InitializeComponent, because it uses the named elements that the
            // XAML creates.
            ApplyShelfLayout();
        }

        private void ApplyShelfLayout()
        {
            // The binding is two-way, so tapping a tab updates SelectedTabIndex and setting that
            // index in the view model switches tabs.
            TabButtonsBar.SetBinding(TabHostView.SelectedIndexProperty, nameof(ShelfViewModel.SelectedTabIndex), BindingMode.TwoWay);

            BindShelfList(shelfListViewNotStarted, nameof(ShelfViewModel.BooksInShelfNew), nameof(ShelfViewModel.IsRefreshingShelfNew));
            BindShelfList(shelfListViewReading, nameof(ShelfViewModel.BooksInShelfInProgress), nameof(ShelfViewModel.IsRefreshingShelfInProgress));
            BindShelfList(shelfListViewFinished, nameof(ShelfViewModel.BooksInShelfFinished), nameof(ShelfViewModel.IsRefreshingShelfFinished));
            BindShelfList(shelfListViewDownloaded, nameof(ShelfViewModel.BooksInShelfDownloaded), nameof(ShelfViewModel.IsRefreshingShelfDownloaded));

            // Only the not-started list gets its item template here.
            shelfListViewNotStarted.ItemTemplate = new DataTemplate(typeof(BookShelfItemTemplate));

            // The animation is hidden while CurrentDownloads.Count is 0. At any other count the
            // trigger does not apply.
            var noDownloads = new DataTrigger(typeof(AnimationView))
            {
                Binding = new Binding("CurrentDownloads.Count"),
                Value = 0
            };
            noDownloads.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            download_animation.Triggers.Add(noDownloads);

            // These paths resolve against miniPlayer's binding context, which must expose IsActive
            // and OpenCurrentEBookCommand.
            miniPlayer.SetBinding(VisualElement.IsVisibleProperty, nameof(MiniPlayerViewModel.IsActive));
            var openBook = new TapGestureRecognizer();
            openBook.SetBinding(TapGestureRecognizer.CommandProperty, nameof(MiniPlayerViewModel.OpenCurrentEBookCommand));
            miniPlayer.GestureRecognizers.Add(openBook);
        }

        private static void BindShelfList(CollectionView list, string itemsPath, string isRefreshingPath)
        {
            list.SetBinding(VisualElement.IsVisibleProperty, nameof(ShelfViewModel.IsUserLoggedIn));
            list.SetBinding(ItemsView.ItemsSourceProperty, itemsPath);

            // Refresh bindings are added only when the list's direct parent is a RefreshView.
            // Otherwise the list gets no refresh wiring.
            if (list.Parent is RefreshView refreshView)
            {
                refreshView.SetBinding(RefreshView.CommandProperty, nameof(ShelfViewModel.RefreshShelfCommand));
                // The binding is two-way, so a pull gesture can set the flag and the view model
                // can clear it.
                refreshView.SetBinding(RefreshView.IsRefreshingProperty, isRefreshingPath, BindingMode.TwoWay);
            }
        }
    }
}
