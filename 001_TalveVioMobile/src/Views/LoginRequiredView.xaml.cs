/*
 * A popup page from the Rg.Plugins.Popup library whose layout is defined in XAML compiled at build
 * time.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System.ComponentModel.Design;


using Prism.Navigation;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginRequiredView : PopupPage
    {
        public LoginRequiredView()
        {
            // Loads the compiled XAML, so controls declared in markup exist only after this call.
            InitializeComponent();
        }
    }
}
