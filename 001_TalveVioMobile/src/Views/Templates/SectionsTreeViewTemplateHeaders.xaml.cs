/*
 * A Xamarin.Forms list cell whose layout comes from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SectionsTreeViewTemplateHeaders : ViewCell
    {
        public SectionsTreeViewTemplateHeaders()
        {
            // Builds the views declared in the paired XAML, so they exist only after this call.
            InitializeComponent();
        }
    }
}
