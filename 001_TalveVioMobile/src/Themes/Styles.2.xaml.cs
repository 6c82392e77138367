using Xamarin.Forms;

namespace TalveVio.Mobile.Themes
{
    public partial class Styles : ResourceDictionary
    {
        public Styles()
        {
            // Loads the XAML-defined resources, so it must run before any entry is read.
            InitializeComponent();
        }
    }
}
