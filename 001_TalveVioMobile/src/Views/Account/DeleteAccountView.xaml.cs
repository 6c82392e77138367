using TalveVio.Mobile.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeleteAccountView : ContentPage
    {
        public DeleteAccountView()
        {
            // Builds the page from its compiled markup; named elements stay null until then.
            InitializeComponent();
        }
    }
}
