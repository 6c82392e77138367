// Stand-in for Xamarin.Essentials.DeviceDisplay (not the real package): the device stand-in is a
// phone held upright, 1080 x 1920 pixels at density 3 (360 x 640 device-independent units, as
// the platform stand-in's Device.Info says). KeepScreenOn is only remembered.
namespace Xamarin.Essentials
{
    public static class DeviceDisplay
    {
        public static bool KeepScreenOn { get; set; }

        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 1920, 3, DisplayOrientation.Portrait);
    }
}
