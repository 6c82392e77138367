// Stand-in for Google.Android.Material (not the real library). The app imports
// Google.Android.Material.Shape but uses nothing from it, so it holds only this empty type.
namespace Google.Android.Material.Shape
{
    public class MaterialShapeDrawable : global::Android.Graphics.Drawables.Drawable
    {
    }
}
