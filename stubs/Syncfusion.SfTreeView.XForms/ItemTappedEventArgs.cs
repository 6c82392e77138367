// Stand-in for Syncfusion.SfTreeView.XForms (not the real library): what SfTreeView.ItemTapped
// gets. Note the name is also a Xamarin.Forms type.
using System;
using Syncfusion.TreeView.Engine;

namespace Syncfusion.XForms.TreeView
{
    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(TreeViewNode node)
        {
            this.Node = node;
        }

        public TreeViewNode Node { get; }
    }
}
