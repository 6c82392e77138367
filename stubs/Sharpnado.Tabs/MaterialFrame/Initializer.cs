// Stand-in for Sharpnado.MaterialFrame (not the real library). The app uses no MaterialFrame,
// and there are no renderers or logger to set up, so Initialize does nothing.
namespace Sharpnado.MaterialFrame
{
    public static class Initializer
    {
        public static void Initialize(bool loggerEnable, bool debugLogEnable)
        {
        }
    }
}
