/*
 * Code-behind for a reusable Xamarin.Forms view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OfflineBanner : ContentView
    {
        public OfflineBanner()
        {
            // Builds the view from its XAML; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
