using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserProfileView : ContentPage
    {
        public UserProfileView()
        {
            // Must run first, since named layout elements stay null until then.
            InitializeComponent();
        }
    }
}
