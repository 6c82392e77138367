/*
 * Code-behind for a XAML view whose markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CountrySelectorView
    {
        public CountrySelectorView()
        {
            // Builds the elements declared in the XAML before the view is used.
            InitializeComponent();
        }
    }
}
