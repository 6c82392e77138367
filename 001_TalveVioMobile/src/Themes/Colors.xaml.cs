/*
 * A resource dictionary whose entries are declared in XAML, compiled at build time and loaded when
 * constructed.
 */
namespace TalveVio.Mobile.Themes
{
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class Colors : global::Xamarin.Forms.ResourceDictionary
    {
        public Colors ()
        {
            // Loads the XAML-declared entries into this dictionary; without this call it stays
            // empty.
            InitializeComponent ();
        }
    }
}
