namespace TalveVio.Mobile.Themes
{
    public partial class BaseStyles : global::Xamarin.Forms.ResourceDictionary
    {
        private void __InitComponentRuntime()
        {
            // Parses this type's XAML at runtime to fill the dictionary with its styles.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::TalveVio.Mobile.Themes.BaseStyles));
        }
    }
}
