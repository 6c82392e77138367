namespace TalveVio.Mobile.Themes
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    [global::Xamarin.Forms.Xaml.XamlFilePath("Themes\\BaseStyles.xaml")]
    [global::Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public partial class BaseStyles : global::Xamarin.Forms.ResourceDictionary
    {
	    
        public BaseStyles() 
        {
            // Loads the styles declared in the XAML file; without this call the dictionary stays
            // empty.
            this.InitializeComponent();            
        }
    }
}
