// Stand-in for Sharpnado.Tabs (not the real library). The tabs here are plain Xamarin.Forms views
// with no renderers or logger to set up, so Initialize does nothing.
namespace Sharpnado.Tabs
{
    public static class Initializer
    {
        public static void Initialize(bool loggerEnable, bool debugLogEnable)
        {
        }
    }
}
