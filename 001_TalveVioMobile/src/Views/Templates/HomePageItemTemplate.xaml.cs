/*
 * Code-behind for a XAML-defined content view, compiled at build time, that adds no behavior
 * beyond loading its markup.
 */
using System.Xml.Serialization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TalveVio.Mobile.Converters;
using Acr.UserDialogs;
using FFImageLoading.Transformations;
using TalveVio.Mobile.ViewModels;
using TalveVio.Mobile.Resx;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;

namespace TalveVio.Mobile.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePageItemTemplate : ContentView {
        public HomePageItemTemplate() {
            // InitializeComponent builds the elements declared in the XAML, so any named elements
            // are unset until it has run.
            InitializeComponent();
        }
    }
}
