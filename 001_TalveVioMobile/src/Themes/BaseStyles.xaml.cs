/*
 * Xamarin.Forms resource dictionary whose entries come from the paired XAML, compiled ahead of
 * time, with every member kept by the linker.
 */
namespace TalveVio.Mobile.Themes
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    [global::Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public partial class BaseStyles : global::Xamarin.Forms.ResourceDictionary
    {
	    
        public BaseStyles() 
        {
            this.InitializeComponent();            
        }

        /// <summary>
        /// Parses this type's XAML at runtime and fills this dictionary from it.
        /// </summary>
        private void __InitComponentRuntime()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::TalveVio.Mobile.Themes.BaseStyles));
        }
    }
}
