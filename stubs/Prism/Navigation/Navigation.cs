// Stand-in for Prism (not the real library). The app imports Prism.Navigation.Xaml but uses
// nothing from it, so the namespace holds only this empty type.
namespace Prism.Navigation.Xaml
{
    public static class Navigation
    {
    }
}
