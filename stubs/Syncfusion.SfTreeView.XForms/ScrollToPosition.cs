// Stand-in for Syncfusion.SfTreeView.XForms (not the real library): where SfTreeView.BringIntoView
// puts the item.
namespace Syncfusion.XForms.TreeView
{
    public enum ScrollToPosition
    {
        Center
    }
}
