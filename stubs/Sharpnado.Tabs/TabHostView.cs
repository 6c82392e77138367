// Stand-in for Sharpnado.Tabs (not the real library): a row of tabs. Tapping a tab sets
// SelectedIndex (two-way by default), which a ViewSwitcher can follow.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace Sharpnado.Tabs
{
    [ContentProperty(nameof(Tabs))]
    public class TabHostView : ContentView
    {
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(TabHostView), 0, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((TabHostView)bindable).UpdateSelection());

        private readonly StackLayout tabsLayout;

        public TabHostView()
        {
            this.tabsLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
            this.Tabs = new ObservableCollection<TabItem>();
            this.Tabs.CollectionChanged += OnTabsChanged;
            Content = this.tabsLayout;
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public ObservableCollection<TabItem> Tabs { get; }

        private void OnTabsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var tab in this.tabsLayout.Children.OfType<TabItem>())
            {
                tab.Tapped -= OnTabTapped;
            }

            this.tabsLayout.Children.Clear();
            foreach (var tab in Tabs)
            {
                tab.HorizontalOptions = LayoutOptions.FillAndExpand;
                tab.Tapped += OnTabTapped;
                this.tabsLayout.Children.Add(tab);
            }

            UpdateSelection();
        }

        private void OnTabTapped(object sender, EventArgs e)
        {
            SelectedIndex = Tabs.IndexOf((TabItem)sender);
        }

        private void UpdateSelection()
        {
            for (var i = 0; i < Tabs.Count; i++)
            {
                Tabs[i].IsSelected = i == SelectedIndex;
            }
        }
    }
}
