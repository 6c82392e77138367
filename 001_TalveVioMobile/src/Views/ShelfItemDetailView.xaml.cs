using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShelfItemDetailView : ContentPage
    {
        public ShelfItemDetailView()
        {
            // Builds the markup layout; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
