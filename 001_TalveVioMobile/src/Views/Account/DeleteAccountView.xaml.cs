using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeleteAccountView : ContentPage
    {
        public DeleteAccountView()
        {
            // Set first, so the content the markup sets gets the page's binding context.
            ControlTemplate = CreatePageTemplate();
            // Builds the page from its compiled markup; named elements stay null until then.
            InitializeComponent();
        }
    }
}
