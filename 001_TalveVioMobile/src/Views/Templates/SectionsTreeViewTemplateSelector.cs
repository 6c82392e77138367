/*
 * Picks the row template for each Syncfusion tree view node: nodes with children render as
 * headers, and leaf nodes render as section content.
 */
using Xamarin.Forms;
using Syncfusion.TreeView.Engine;

namespace TalveVio.Mobile.Views.Templates
{
    public class SectionsTreeViewTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Both templates get defaults here, so they apply unless a caller replaces them through
        /// the setters.
        /// </summary>
        public SectionsTreeViewTemplateSelector()
        {
            HeaderTemplate = new DataTemplate(typeof(SectionsTreeViewTemplateHeaders));
            SectionTemplate = new DataTemplate(typeof(SectionsTreeViewTemplateContent));
        }

        public DataTemplate HeaderTemplate { get; set; }

        public DataTemplate SectionTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is TreeViewNode node)
            {
                if (node.HasChildNodes)
                {
                    return HeaderTemplate;
                }

                return SectionTemplate;
            }

            // Items that are not tree nodes get no template.
            return null;
        }
    }
}
