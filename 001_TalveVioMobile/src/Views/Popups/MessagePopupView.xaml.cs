/*
 * Code-behind for a popup page from Rg.Plugins.Popup whose content comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagePopupView : Rg.Plugins.Popup.Pages.PopupPage
    {
        public MessagePopupView()
        {
            // Builds the XAML layout; its named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
