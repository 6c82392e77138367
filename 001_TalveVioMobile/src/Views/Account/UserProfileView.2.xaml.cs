using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserProfileView : ContentPage
    {
        public UserProfileView()
        {
            // Builds the compiled XAML layout; this constructor never sets the binding context.
            InitializeComponent ();
        }
    }
}
