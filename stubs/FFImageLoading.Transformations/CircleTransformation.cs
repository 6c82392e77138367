// Stand-in for FFImageLoading.Transformations (not the real library). Nothing draws images here,
// so the circle crop is only named.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
    }
}
