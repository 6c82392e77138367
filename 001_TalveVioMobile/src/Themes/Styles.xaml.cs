using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Styles : ResourceDictionary
    {
        public Styles()
        {
            // Adds the XAML-defined styles; without this call none are available.
            // Loads the XAML-defined resources, so it must run before any entry is read.
            InitializeComponent();
        }
    }
}
