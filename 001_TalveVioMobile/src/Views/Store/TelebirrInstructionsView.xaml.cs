/*
 * Code-behind for a stack layout whose content is declared in XAML and compiled at build time.
 */
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views.Store
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TelebirrInstructionsView : StackLayout
    {
        public TelebirrInstructionsView()
        {
            // Builds the XAML content; it must run before any XAML-named element is used.
            InitializeComponent();
        }
    }
}
