// Stand-in for Xamarin.Forms.Skeleton (not the real library): the animations DefaultAnimation
// can make.
namespace Xamarin.Forms.Skeleton
{
    public enum AnimationTypes
    {
        Beat
    }
}
