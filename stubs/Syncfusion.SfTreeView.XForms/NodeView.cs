// Stand-in for Syncfusion.SfTreeView.XForms (not the real library): the row of one node. It holds
// the view that the tree view's item template made (the view of a ViewCell) and gives it the
// node's Content as binding context.
using Syncfusion.TreeView.Engine;
using Xamarin.Forms;

namespace Syncfusion.XForms.TreeView
{
    internal class NodeView : ContentView
    {
        internal NodeView(DataTemplate template)
        {
            var content = template.CreateContent();
            if (content is ViewCell cell)
            {
                var view = cell.View;
                cell.View = null;
                Content = view;
            }
            else
            {
                Content = (View)content;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (Content != null)
            {
                Content.BindingContext = (BindingContext as TreeViewNode)?.Content;
            }
        }
    }
}
