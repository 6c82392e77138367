// Stand-in for Android.Widget.EditText (Mono.Android; not the real library): what the entry
// renderer sets on its native view.
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Widget
{
    public class EditText : View
    {
        public Drawable Background { get; set; }

        public GravityFlags Gravity { get; set; }

        public (int Left, int Top, int Right, int Bottom) Padding { get; private set; }

        public void SetPadding(int left, int top, int right, int bottom) => Padding = (left, top, right, bottom);
    }
}
