// Stand-in for Syncfusion.SfTreeView.XForms (not the real library): picks the row of a node. The
// tree view's ItemTemplate, or the template its DataTemplateSelector picks for the TreeViewNode,
// is wrapped in a NodeView; with no ItemTemplate the row shows the Content's text.
using System.Collections.Generic;
using Syncfusion.TreeView.Engine;
using Xamarin.Forms;

namespace Syncfusion.XForms.TreeView
{
    internal class NodeTemplateSelector : DataTemplateSelector
    {
        private static readonly DataTemplate textTemplate = new DataTemplate(() =>
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, ".");
            return label;
        });

        private readonly SfTreeView treeView;
        private readonly Dictionary<DataTemplate, DataTemplate> rowTemplates = new Dictionary<DataTemplate, DataTemplate>();

        internal NodeTemplateSelector(SfTreeView treeView)
        {
            this.treeView = treeView;
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var template = this.treeView.ItemTemplate;
            if (template is DataTemplateSelector selector)
            {
                template = selector.SelectTemplate((TreeViewNode)item, this.treeView);
            }

            var itemTemplate = template ?? textTemplate;
            if (!this.rowTemplates.TryGetValue(itemTemplate, out var rowTemplate))
            {
                rowTemplate = new DataTemplate(() => new NodeView(itemTemplate));
                this.rowTemplates[itemTemplate] = rowTemplate;
            }

            return rowTemplate;
        }
    }
}
