// Stand-in for Xamarin.Forms.Platform.Android.AppCompat.TabbedPageRenderer (not the real
// library): tabs are shown by the device stand-in; the renderer only holds its page.
using Android.Content;

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public class TabbedPageRenderer
    {
        public TabbedPageRenderer(Context context)
        {
        }

        public TabbedPage Element { get; private set; }

        public void SetElement(TabbedPage element)
        {
            Element = element;
        }
    }
}
