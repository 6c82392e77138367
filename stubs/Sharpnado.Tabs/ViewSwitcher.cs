// Stand-in for Sharpnado.Tabs (not the real library): stacks its children and shows only the one
// at SelectedIndex (two-way by default). Switching is immediate; Animate is only kept.
using Xamarin.Forms;

namespace Sharpnado.Tabs
{
    public class ViewSwitcher : Grid
    {
        public static readonly BindableProperty AnimateProperty =
            BindableProperty.Create(nameof(Animate), typeof(bool), typeof(ViewSwitcher), false);

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(ViewSwitcher), 0, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((ViewSwitcher)bindable).UpdateVisibleChild());

        public bool Animate
        {
            get => (bool)GetValue(AnimateProperty);
            set => SetValue(AnimateProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        protected override void OnAdded(View view)
        {
            base.OnAdded(view);
            UpdateVisibleChild();
        }

        protected override void OnRemoved(View view)
        {
            base.OnRemoved(view);
            UpdateVisibleChild();
        }

        private void UpdateVisibleChild()
        {
            for (var i = 0; i < Children.Count; i++)
            {
                Children[i].IsVisible = i == SelectedIndex;
            }
        }
    }
}
