// Stand-in for Syncfusion.SfListView.XForms (not the real library). A Xamarin.Forms CollectionView,
// so ItemsSource, ItemTemplate, header and footer behave as there, with SfListView's own settings.
// A tap (SimulateTap, for the device stand-in) raises ItemTapped and then TapCommand, both with
// ItemTappedEventArgs as the real control does by default. Scrolling to the end of the list
// (SimulateScrollToEnd, for the device stand-in) runs LoadMoreCommand when LoadMoreOption is
// AutoOnScroll. It runs unlicensed and says so once on the device log.
using System;
using System.Windows.Input;
using Syncfusion.Licensing;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public class SfListView : CollectionView
    {
        public static readonly BindableProperty AutoFitModeProperty =
            BindableProperty.Create(nameof(AutoFitMode), typeof(AutoFitMode), typeof(SfListView), AutoFitMode.None);

        public static readonly BindableProperty IsBusyProperty =
            BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(SfListView), false);

        public static readonly BindableProperty ItemSpacingProperty =
            BindableProperty.Create(nameof(ItemSpacing), typeof(Thickness), typeof(SfListView), default(Thickness));

        public static readonly BindableProperty ItemsSourceChangeCachingStrategyProperty =
            BindableProperty.Create(nameof(ItemsSourceChangeCachingStrategy), typeof(ItemsSourceChangeCachingStrategy), typeof(SfListView),
                ItemsSourceChangeCachingStrategy.RecycleItems);

        public static readonly BindableProperty LayoutManagerProperty =
            BindableProperty.Create(nameof(LayoutManager), typeof(LayoutBase), typeof(SfListView), null,
                propertyChanged: OnLayoutManagerChanged);

        public static readonly BindableProperty ListViewCachingStrategyProperty =
            BindableProperty.Create(nameof(ListViewCachingStrategy), typeof(ListViewCachingStrategy), typeof(SfListView),
                ListViewCachingStrategy.RecycleTemplate);

        public static readonly BindableProperty LoadMoreCommandProperty =
            BindableProperty.Create(nameof(LoadMoreCommand), typeof(ICommand), typeof(SfListView), null);

        public static readonly BindableProperty LoadMoreOptionProperty =
            BindableProperty.Create(nameof(LoadMoreOption), typeof(LoadMoreOption), typeof(SfListView), LoadMoreOption.None);

        public static readonly BindableProperty LoadMorePositionProperty =
            BindableProperty.Create(nameof(LoadMorePosition), typeof(LoadMorePosition), typeof(SfListView), LoadMorePosition.Bottom);

        public static readonly BindableProperty OrientationProperty =
            BindableProperty.Create(nameof(Orientation), typeof(Orientation), typeof(SfListView), Orientation.Vertical);

        public static readonly BindableProperty TapCommandProperty =
            BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(SfListView), null);

        public SfListView()
        {
            LicenseState.NoteControlCreated(nameof(SfListView));
        }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        public AutoFitMode AutoFitMode
        {
            get => (AutoFitMode)GetValue(AutoFitModeProperty);
            set => SetValue(AutoFitModeProperty, value);
        }

        /// <summary>
        /// True while the items load; the real control shows a busy indicator then.
        /// </summary>
        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public Thickness ItemSpacing
        {
            get => (Thickness)GetValue(ItemSpacingProperty);
            set => SetValue(ItemSpacingProperty, value);
        }

        public ItemsSourceChangeCachingStrategy ItemsSourceChangeCachingStrategy
        {
            get => (ItemsSourceChangeCachingStrategy)GetValue(ItemsSourceChangeCachingStrategyProperty);
            set => SetValue(ItemsSourceChangeCachingStrategyProperty, value);
        }

        /// <summary>
        /// A GridLayout lays the items out in its SpanCount columns (through ItemsLayout); none
        /// gives a single column.
        /// </summary>
        public LayoutBase LayoutManager
        {
            get => (LayoutBase)GetValue(LayoutManagerProperty);
            set => SetValue(LayoutManagerProperty, value);
        }

        public ListViewCachingStrategy ListViewCachingStrategy
        {
            get => (ListViewCachingStrategy)GetValue(ListViewCachingStrategyProperty);
            set => SetValue(ListViewCachingStrategyProperty, value);
        }

        /// <summary>
        /// Run with no parameter when the end of the list is reached and LoadMoreOption is
        /// AutoOnScroll.
        /// </summary>
        public ICommand LoadMoreCommand
        {
            get => (ICommand)GetValue(LoadMoreCommandProperty);
            set => SetValue(LoadMoreCommandProperty, value);
        }

        public LoadMoreOption LoadMoreOption
        {
            get => (LoadMoreOption)GetValue(LoadMoreOptionProperty);
            set => SetValue(LoadMoreOptionProperty, value);
        }

        public LoadMorePosition LoadMorePosition
        {
            get => (LoadMorePosition)GetValue(LoadMorePositionProperty);
            set => SetValue(LoadMorePositionProperty, value);
        }

        public Orientation Orientation
        {
            get => (Orientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        /// <summary>
        /// Run on a tap with the ItemTappedEventArgs of the tap (not the item itself).
        /// </summary>
        public ICommand TapCommand
        {
            get => (ICommand)GetValue(TapCommandProperty);
            set => SetValue(TapCommandProperty, value);
        }

        /// <summary>
        /// Does what reaching the end of the list does: runs LoadMoreCommand if LoadMoreOption is
        /// AutoOnScroll and the command can run.
        /// </summary>
        public void SimulateScrollToEnd()
        {
            if (LoadMoreOption != LoadMoreOption.AutoOnScroll)
            {
                return;
            }

            var command = LoadMoreCommand;
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
            }
        }

        /// <summary>
        /// Does what a tap on the item's row does: raises ItemTapped, then runs TapCommand with
        /// the same ItemTappedEventArgs if it can run.
        /// </summary>
        public void SimulateTap(object item)
        {
            var args = new ItemTappedEventArgs(item);
            ItemTapped?.Invoke(this, args);

            var command = TapCommand;
            if (command != null && command.CanExecute(args))
            {
                command.Execute(args);
            }
        }

        private static void OnLayoutManagerChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var listView = (SfListView)bindable;
            if (oldValue is GridLayout oldGrid)
            {
                oldGrid.PropertyChanged -= listView.OnGridLayoutPropertyChanged;
            }

            if (newValue is GridLayout newGrid)
            {
                newGrid.PropertyChanged += listView.OnGridLayoutPropertyChanged;
            }

            listView.UpdateItemsLayout();
        }

        private void OnGridLayoutPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(GridLayout.SpanCount))
            {
                UpdateItemsLayout();
            }
        }

        private void UpdateItemsLayout()
        {
            ItemsLayout = LayoutManager is GridLayout grid
                ? new GridItemsLayout(Math.Max(1, grid.SpanCount), ItemsLayoutOrientation.Vertical)
                : (IItemsLayout)new LinearItemsLayout(ItemsLayoutOrientation.Vertical);
        }
    }
}
