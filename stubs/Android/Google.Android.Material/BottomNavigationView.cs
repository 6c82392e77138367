// Stand-in for Google.Android.Material (not the real library): the type the tabbed page renderer
// keeps a field of.
namespace Google.Android.Material.BottomNavigation
{
    public class BottomNavigationView : global::Android.Views.View
    {
    }
}
