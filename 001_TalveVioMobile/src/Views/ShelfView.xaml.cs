using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class ShelfView : ContentPage
    {
        public ShelfView ()
        {
            // Builds the XAML-defined tree; named elements stay null until this runs.
            InitializeComponent ();
        }
    }
}
