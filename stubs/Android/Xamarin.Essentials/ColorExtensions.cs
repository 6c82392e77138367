// Stand-in for the Android half of Xamarin.Essentials (not the real package): colour conversion
// to Android colours.
namespace Xamarin.Essentials
{
    public static class ColorExtensions
    {
        public static Android.Graphics.Color ToPlatformColor(this System.Drawing.Color color)
        {
            return new Android.Graphics.Color(color.R, color.G, color.B, color.A);
        }
    }
}
