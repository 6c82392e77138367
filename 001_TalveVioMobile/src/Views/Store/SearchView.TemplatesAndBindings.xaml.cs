/*
 * Builds the search page's pieces in code: a content template whose presenter takes a style looked
 * up by key, an item template for book rows, and bindings whose paths come from SearchViewModel
 * property names. Style lookup checks the page's own resources first and only then the
 * application's. The getter helpers return a value plus a flag that is true only when a view model
 * was given, and the setters do nothing without one.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using TalveVio.Mobile.ViewModels;
using TalveVio.Mobile.ViewModels.Store;
using TalveVio.Mobile.Views.Templates;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views.Store
{
    public partial class SearchView : ContentPage
    {
        /// <summary>
        /// Resource key of the style given to the page content presenter.
        /// </summary>
        private const string PageContentStyleKey = "PageContentStyle";

        private ControlTemplate CreatePageContentTemplate()
        {
            // The factory runs each time the template is instantiated, so the style is looked up
            // then; a missing style leaves the presenter's Style null.
            return new ControlTemplate(() =>
            {
                var presenter = new ContentPresenter();
                presenter.Style = FindStyle(PageContentStyleKey);
                return presenter;
            });
        }

        private static DataTemplate CreateBookItemTemplate()
        {
            // The factory makes a fresh BookStoreFilteredItemTemplate for each item the template
            // is applied to.
            return new DataTemplate(() => new BookStoreFilteredItemTemplate());
        }

        private Style FindStyle(string key)
        {
            // A local entry wins even if it is not a Style: "as" then yields null and the
            // application resources are not checked.
            if (Resources != null && Resources.TryGetValue(key, out var local))
            {
                return local as Style;
            }

            // The null-conditional covers the case where no current application exists.
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var shared))
            {
                return shared as Style;
            }

            return null;
        }

        private static Binding CloseSearchCommandBinding()
        {
            // Paths use nameof, so renaming a view model property updates the binding path too.
            return new Binding(nameof(SearchViewModel.CloseSearchCommand));
        }

        private static Binding SearchTextBinding()
        {
            return new Binding(nameof(SearchViewModel.SearchText), BindingMode.TwoWay);
        }

        private static Binding SearchCommandBinding()
        {
            return new Binding(nameof(SearchViewModel.SearchCommand));
        }

        private static Binding BooksInStoreBinding()
        {
            // TwoWay lets a collection assigned from the view side be written back to the view
            // model.
            return new Binding(nameof(SearchViewModel.BooksInStore), BindingMode.TwoWay);
        }

        /// <summary>
        /// Binds the same IsBusy property as IsBusyBinding; the only difference is the TwoWay mode.
        /// </summary>
        private static Binding BusyAnimationBinding()
        {
            return new Binding(nameof(SearchViewModel.IsBusy), BindingMode.TwoWay);
        }

        private static Binding IsBusyBinding()
        {
            return new Binding(nameof(SearchViewModel.IsBusy));
        }

        private static (ICommand, bool) GetCloseSearchCommand(SearchViewModel viewModel)
        {
            if (viewModel != null)
            {
                return (viewModel.CloseSearchCommand, true);
            }
            // Without a view model this yields (null, false), so the flag tells a missing view
            // model from a null command.
            return default;
        }

        private static (string, bool) GetSearchText(SearchViewModel viewModel)
        {
            if (viewModel != null)
            {
                return (viewModel.SearchText, true);
            }
            return default;
        }

        private static void SetSearchText(SearchViewModel viewModel, string value)
        {
            if (viewModel != null)
            {
                viewModel.SearchText = value;
            }
        }

        private static (ICommand, bool) GetSearchCommand(SearchViewModel viewModel)
        {
            if (viewModel != null)
            {
                return (viewModel.SearchCommand, true);
            }
            return default;
        }

        private static (ObservableCollection<BookStoreItemViewModel>, bool) GetBooksInStore(SearchViewModel viewModel)
        {
            if (viewModel != null)
            {
                return (viewModel.BooksInStore, true);
            }
            return default;
        }

        private static void SetBooksInStore(SearchViewModel viewModel, ObservableCollection<BookStoreItemViewModel> value)
        {
            if (viewModel != null)
            {
                viewModel.BooksInStore = value;
            }
        }

        private static (bool, bool) GetIsBusy(SearchViewModel viewModel)
        {
            if (viewModel != null)
            {
                return (viewModel.IsBusy, true);
            }
            // Yields (false, false) here, so only the second item separates a real false from a
            // missing view model.
            return default;
        }

        private static void SetIsBusy(SearchViewModel viewModel, bool value)
        {
            if (viewModel != null)
            {
                viewModel.IsBusy = value;
            }
        }
    }
}
