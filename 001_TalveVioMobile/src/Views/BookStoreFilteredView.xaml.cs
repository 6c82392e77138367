/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using TalveVio.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookStoreFilteredView : ContentPage
    {
        public BookStoreFilteredView()
        {
            // Creates the XAML-declared controls, which must exist before any code touches them.
            InitializeComponent();
        }
    }
}
