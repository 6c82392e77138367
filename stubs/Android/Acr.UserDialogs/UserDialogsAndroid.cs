// Stand-in for the Android half of Acr.UserDialogs (not the real library): UserDialogs.Init, as a
// C# 14 static extension of UserDialogs so that the shared stand-in does not depend on Android.
// Dialogs show on the device screen stand-in, so the activity is not needed.
using Android.App;

namespace Acr.UserDialogs
{
    public static class UserDialogsAndroid
    {
        extension(UserDialogs)
        {
            public static void Init(Activity activity)
            {
            }
        }
    }
}
