using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TalveVio.Mobile.ViewModels;
using FFImageLoading.Forms;
using TalveVio.Mobile.Views.Templates;

namespace TalveVio.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookStoreView : ContentPage
    {
        public BookStoreView()
        {
            // Must run first: the XAML's Prism autowiring is what sets BindingContext.
            InitializeComponent();

            // Read only once here, so later IsOffline changes leave the nav bar unchanged.
            if ((this.BindingContext as BookStoreViewModel).IsOffline)
            {
                Shell.SetNavBarIsVisible(this, false);
            }
        }
    }
}
