/*
 * Code-behind for a XAML content view compiled at build time; it only loads its markup-defined
 * layout.
 */
namespace TalveVio.Mobile.Views.Templates {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookStoreFilteredItemTemplate : ContentView {

        public BookStoreFilteredItemTemplate() {
            // Builds the children declared in the XAML; without this call the view stays empty.
            this.InitializeComponent();
        }
    }
}
