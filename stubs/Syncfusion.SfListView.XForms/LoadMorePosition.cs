// Stand-in for Syncfusion.SfListView.XForms (not the real library): where the load-more indicator sits.
namespace Syncfusion.ListView.XForms
{
    public enum LoadMorePosition
    {
        Bottom
    }
}
