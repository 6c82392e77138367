// Stand-in for Syncfusion.SfListView.XForms (not the real library): the scroll direction of the list.
namespace Syncfusion.ListView.XForms
{
    public enum Orientation
    {
        Vertical,
        Horizontal
    }
}
