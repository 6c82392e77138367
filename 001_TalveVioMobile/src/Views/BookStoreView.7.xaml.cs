using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalveVio.Mobile.Controls.BottomSheet;
using TalveVio.Mobile.Core.Helpers;
using TalveVio.Mobile.ViewModels;
using Rg.Plugins.Popup.Services;
using VersOne.Epub.Options;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookStoreView : ContentPage
    {
        private IList<PriceInfo> telegramBookPriceInfoList;
        BookStoreViewModel viewModel;
        int previousKey;
        public BookStoreView()
        {
            BindingContext = viewModel = new BookStoreViewModel();
            InitializeComponent();
            bookstoreSegment.SelectedIndexChanged += (sender, e) =>
            {
                var segment = sender as Controls.SegmentedControl;
                var selectedIndex = segment?.SelectedIndex;
                SelectView((int)selectedIndex);
            };
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Non-positive sizes arrive before layout, so fixed sizes stand in until real ones
            // exist. On a phone 800 high and 400 wide, the carousel gets 800 / 4 = 200 by 400 / 2
            // = 200.
            authorsThumbnailCollectionView.HeightRequest = height > 0
                ? Device.Idiom == TargetIdiom.Phone ? height / 4 :
                  Device.Idiom == TargetIdiom.Tablet ? height / 5 : height / 6
                : Device.Idiom == TargetIdiom.Phone ? 200 :
                  Device.Idiom == TargetIdiom.Tablet ? 250 : 300;

            authorsThumbnailCollectionView.WidthRequest = width  > 0
                ? Device.Idiom == TargetIdiom.Phone ? width / 2 :
                  Device.Idiom == TargetIdiom.Tablet ? width / 1.5 : width
                : Device.Idiom == TargetIdiom.Phone ? 230 :
                  Device.Idiom == TargetIdiom.Tablet ? 500 : 900;

            if (collectionView.ItemSize is not null)
                AdjustListItemSize();
                
        }
        /// <summary>
        /// Each item takes half the list width to fill the two-column grid, keeping its height;
        /// e.g. width 360 gives items 180 wide. Before the list is laid out (Width 0), the size
        /// stays unchanged.
        /// </summary>
        void AdjustListItemSize()
        {
            var itemSize = (Size)collectionView.ItemSize;
            if (collectionView.Width > 0)
                itemSize = new Size(collectionView.Width / 2, itemSize.Height);
            collectionView.ItemSize = itemSize; 
        }

        void ShowPopup(IList<PriceInfo> priceInfoList)
        {
            void payForContent()
            {

            }
            // Closes any open popup first, so only one licence popup shows at a time.
            PopupNavigation.Instance.PopAllAsync();
            PopupNavigation.Instance.PushAsync(new BookLicenseMoreInfoPopup(priceInfoList,payForContent));
        }
        async void SelectView(int index)
        {
            var key = telegramBookCollectionView.ItemsSource is null ? 0 : 1;
            previousKey = key;
            switch (index)
            {
                case 0:
                    previousKey = 0;
                    if (key != previousKey)
                    {
                        // Clearing the source first makes the view rebind even when the same list
                        // is reassigned.
                        telegramBookCollectionView.ItemsSource = null;
                        telegramBookCollectionView.ItemsSource = viewModel.allFreeBooks;

                    }
                    break;
                case 1:
                    await LoadMore();
                    break;
            }

            async Task<bool> LoadMore()
            {
                // Loads category books once: skipped while a load runs or after they are loaded.
                if (viewModel.IsLoading || viewModel.allCategoryBooks != null)
                    return await Task.FromResult(true);

                await viewModel.LoadAllBooksInCategories();
                return await Task.FromResult(true);
            }
        }

    }
}
