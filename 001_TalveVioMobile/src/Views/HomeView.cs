using TalveVio.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeView : ContentPage
    {
        public HomeView()
        {
            // Builds the page from its compiled XAML layout; named elements stay null until this
            // runs.
            InitializeComponent();
        }
    }
}
