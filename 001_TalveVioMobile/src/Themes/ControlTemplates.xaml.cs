/*
 * Code-behind for a XAML resource dictionary whose markup is compiled ahead of time and whose
 * members are all kept from linker trimming.
 */
namespace TalveVio.Mobile.Themes {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [global::Xamarin.Forms.Internals.PreserveAttribute(AllMembers=true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ControlTemplates : Xamarin.Forms.ResourceDictionary {
        
        public ControlTemplates() {
            // Loads the resources defined in the matching XAML into this dictionary.
            this.InitializeComponent();
        }
    }
}
