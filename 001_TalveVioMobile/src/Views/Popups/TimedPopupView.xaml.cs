/*
 * Code-behind for a Rg.Plugins.Popup page whose constructor only loads its compiled XAML layout.
 */
using Lottie.Forms;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimedPopupView : PopupPage
    {
        public TimedPopupView()
        {
            // Builds the XAML-declared content, so named elements exist only after this call.
            InitializeComponent();
        }
    }
}
