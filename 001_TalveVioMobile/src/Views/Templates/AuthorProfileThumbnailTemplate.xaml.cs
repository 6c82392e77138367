/*
 * Code-behind for a compiled XAML content view; all visible content comes from its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuthorProfileThumbnailTemplate : ContentView
    {
        public AuthorProfileThumbnailTemplate()
        {
            // Loads the XAML-declared elements; omitting this call leaves the view empty.
            InitializeComponent();
        }
    }
}
