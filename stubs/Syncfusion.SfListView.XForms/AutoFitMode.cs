// Stand-in for Syncfusion.SfListView.XForms (not the real library): how item heights follow their content.
namespace Syncfusion.ListView.XForms
{
    public enum AutoFitMode
    {
        None,
        DynamicHeight
    }
}
