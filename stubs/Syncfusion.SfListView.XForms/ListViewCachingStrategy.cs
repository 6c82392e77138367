// Stand-in for Syncfusion.SfListView.XForms (not the real library): how item views are reused.
namespace Syncfusion.ListView.XForms
{
    public enum ListViewCachingStrategy
    {
        RecycleTemplate
    }
}
