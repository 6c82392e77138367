// Stand-in for Xamarin.Forms.Visual.Material (not the real library): the Material visual needs
// nothing set up on the device stand-in.
using Android.Content;
using Android.OS;

namespace Xamarin.Forms
{
    public static class FormsMaterial
    {
        public static void Init(Context context, Bundle bundle)
        {
        }
    }
}
