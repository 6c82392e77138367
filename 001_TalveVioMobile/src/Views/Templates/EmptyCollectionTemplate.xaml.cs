/*
 * Reusable view whose whole content and layout come from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmptyCollectionTemplate : ContentView
    {
        public EmptyCollectionTemplate()
        {
            // Builds the XAML-declared children; without this call the view renders nothing.
            InitializeComponent();
        }
    }
}
