/*
 * Turns an EPubNavigationItem tree into a matching tree of bindable view models. Each node copies
 * the source's file path, link flag and title, and builds one child view model for each nested
 * source item, so the whole table of contents can be bound. Every property setter goes through the
 * base class SetProperty.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using TalveVio.Mobile.Models;

namespace TalveVio.Mobile.ViewModels
{
    public class EBookNavigationItemViewModel : BindableViewModel
    {
        #region Fields

        private String filePath;

        private Boolean isLinkItem;
        private ObservableCollection<EBookNavigationItemViewModel> nestedItems;
        private String title;

        #endregion

        #region Constructor

        /// <summary>
        /// Builds the tree depth-first by calling this same constructor for each nested item, so a
        /// table of contents three levels deep gives NestedItems three levels deep.
        /// </summary>
        public EBookNavigationItemViewModel(EPubNavigationItem navigationItem)
        {
            FilePath = navigationItem.FilePath;
            IsLinkItem = navigationItem.IsLinkItem;
            // NestedItems always gets a collection, which stays empty when the source has no
            // children, so bindings never find it null.
            NestedItems = new ObservableCollection<EBookNavigationItemViewModel>();
            // A source whose NestedItems is null is handled the same as one with no children.
            if (navigationItem.NestedItems != null && navigationItem.NestedItems.Any())
            {
                foreach (var nav in navigationItem.NestedItems)
                {
                    NestedItems.Add(new EBookNavigationItemViewModel(nav));
                }
            }

            Title = navigationItem.Title;
        }

        #endregion

        #region Property Getter/Setter

        public String FilePath
        {
            get => filePath;
            set => SetProperty(ref filePath, value);
        }

        public Boolean IsLinkItem
        {
            get => isLinkItem;
            set => SetProperty(ref isLinkItem, value);
        }

        public ObservableCollection<EBookNavigationItemViewModel> NestedItems
        {
            get => nestedItems;
            set => SetProperty(ref nestedItems, value);
        }

        public String Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        #endregion
    }
}
