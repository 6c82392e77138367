// Stand-in for Android.Graphics.Drawables.Drawable (Mono.Android; not the real library).
namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
    }
}
