/*
 * A popup page whose visible content is defined entirely in its compiled XAML.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AudioSamplePlayerView : PopupPage
    {
        public AudioSamplePlayerView()
        {
            // Builds the XAML layout; named elements stay unset until this call.
            InitializeComponent();
        }
    }
}
