/*
 * Code-behind for a XAML-compiled ViewCell that only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SectionsTreeViewTemplateContent : ViewCell
    {
        /// <summary>
        /// InitializeComponent builds the cell's content from the compiled XAML; without it the
        /// cell stays empty.
        /// </summary>
        public SectionsTreeViewTemplateContent() => InitializeComponent();
    }
}
