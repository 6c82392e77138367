/*
 * Popup page whose constructor only loads its compiled XAML layout.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdateNotifyerView : PopupPage
    {
        public UpdateNotifyerView()
        {
            // Must run before any element declared in the XAML is used.
            InitializeComponent();
        }
    }
}
