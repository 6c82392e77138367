/*
 * Code-behind for a Rg.Plugins.Popup page whose layout comes from compiled XAML.
 */
using Prism.Mvvm;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagePopupWithImageView : PopupPage
    {
        public MessagePopupWithImageView()
        {
            // Builds the XAML-declared content; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
