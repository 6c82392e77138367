/*
 * Code-behind for a resource dictionary whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Icons : ResourceDictionary
    {
        /// <summary>
        /// InitializeComponent adds the resources declared in the XAML to this dictionary.
        /// </summary>
        public Icons()
        {this.InitializeComponent();}
    }
}
