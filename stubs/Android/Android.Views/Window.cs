// Stand-in for Android.Views.Window (Mono.Android; not the real library): the flags and colours
// the app sets, kept so the device screen can show them.
namespace Android.Views
{
    public class Window
    {
        public View DecorView { get; } = new View();

        public WindowManagerFlags Flags { get; private set; }

        public Android.Graphics.Color NavigationBarColor { get; private set; }

        public Android.Graphics.Color StatusBarColor { get; private set; }

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;

        public void SetNavigationBarColor(Android.Graphics.Color color) => NavigationBarColor = color;

        public void SetStatusBarColor(Android.Graphics.Color color) => StatusBarColor = color;
    }
}
