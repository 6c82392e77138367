// Stand-in for the Android half of Rg.Plugins.Popup (not the real library): Init and the back
// button. It lives here, not in stubs/Rg.Plugins.Popup, because it needs the Android types and
// the shared stand-ins must not depend on Android. Back closes the top popup unless the popup
// handles back itself; with no popup open the activity's own back handling runs.
using System;
using Android.Content;
using Rg.Plugins.Popup.Services;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static void Init(Context context)
        {
        }

        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var stack = PopupNavigation.Instance.PopupStack;
            if (stack.Count == 0)
            {
                backPressedHandler?.Invoke();
                return false;
            }
            var top = stack[stack.Count - 1];
            if (!top.SendBackButtonPressed())
            {
                PopupNavigation.Instance.RemovePageAsync(top);
            }
            return true;
        }
    }
}
