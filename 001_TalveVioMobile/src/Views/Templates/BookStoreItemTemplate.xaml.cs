/*
 * Code-behind for a reusable XAML content view whose markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookStoreItemTemplate : ContentView
    {
        public BookStoreItemTemplate()
        {
            // Builds the child views declared in the XAML markup.
            InitializeComponent();
        }
    }
}
