// Stand-in for Syncfusion.SfListView.XForms (not the real library): whether reaching the end of the list loads more.
namespace Syncfusion.ListView.XForms
{
    public enum LoadMoreOption
    {
        None,
        AutoOnScroll
    }
}
