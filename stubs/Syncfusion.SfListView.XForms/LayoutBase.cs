// Stand-in for Syncfusion.SfListView.XForms (not the real library): the type of
// SfListView.LayoutManager.
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public abstract class LayoutBase : BindableObject
    {
    }
}
