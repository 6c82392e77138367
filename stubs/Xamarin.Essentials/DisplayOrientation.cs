// Stand-in for Xamarin.Essentials.DisplayOrientation (not the real package).
namespace Xamarin.Essentials
{
    public enum DisplayOrientation
    {
        Unknown,
        Portrait,
        Landscape
    }
}
