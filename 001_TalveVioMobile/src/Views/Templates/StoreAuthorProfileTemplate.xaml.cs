/*
 * Code-behind for a reusable view whose layout comes entirely from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoreAuthorProfileTemplate : ContentView
    {
        public StoreAuthorProfileTemplate()
        {
            // Loads the XAML-declared children; named elements are null before this call.
            InitializeComponent();
        }
    }
}
