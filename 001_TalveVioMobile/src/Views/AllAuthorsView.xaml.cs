/*
 * Code-behind for a XAML page that defines no behavior beyond building its declared layout.
 */
using TalveVio.Mobile.Views;
using Syncfusion.ListView.XForms;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllAuthorsView : ContentPage
    {
        public AllAuthorsView()
        {
            // Creates the controls declared in the XAML; named elements stay unset until this
            // runs.
            InitializeComponent();
        }
    }
}
