// Stand-in for Syncfusion.SfListView.XForms (not the real library): lays the items out in
// SpanCount columns.
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public class GridLayout : LayoutBase
    {
        public static readonly BindableProperty SpanCountProperty =
            BindableProperty.Create(nameof(SpanCount), typeof(int), typeof(GridLayout), 1);

        public int SpanCount
        {
            get => (int)GetValue(SpanCountProperty);
            set => SetValue(SpanCountProperty, value);
        }
    }
}
