/*
 * A compiled XAML content view that gives its authorsLayout a bindable item template in code when
 * constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookShelfItemTemplate : ContentView
    {
        public BookShelfItemTemplate()
        {
            InitializeComponent();
            // Must run after InitializeComponent, which creates authorsLayout from the XAML.
            BindableLayout.SetItemTemplate(authorsLayout, CreateAuthorTemplate());
        }
    }
}
