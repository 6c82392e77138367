// Stand-in for Xamarin.Forms.Skeleton (not the real library): the beat animation a busy skeleton
// would pulse with; nothing is animated here.
namespace Xamarin.Forms.Skeleton
{
    public class BeatAnimation : BaseAnimation
    {
    }
}
