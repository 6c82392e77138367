// Stand-in for Xamarin.Forms.Skeleton (not the real library): the value type of
// Skeleton.Animation.
namespace Xamarin.Forms.Skeleton
{
    public abstract class BaseAnimation
    {
    }
}
