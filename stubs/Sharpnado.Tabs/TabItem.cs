// Stand-in for Sharpnado.Tabs (not the real library): a tab of a TabHostView. Tapping it selects
// it in its host.
using System;
using Xamarin.Forms;

namespace Sharpnado.Tabs
{
    public abstract class TabItem : ContentView
    {
        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(TabItem), false);

        protected TabItem()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => Tapped?.Invoke(this, EventArgs.Empty);
            GestureRecognizers.Add(tap);
        }

        internal event EventHandler Tapped;

        /// <summary>
        /// Set by the host TabHostView from its SelectedIndex.
        /// </summary>
        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }
    }
}
