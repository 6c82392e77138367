// Stand-in for FFImageLoading.Transformations (not the real library). Nothing draws images here,
// so the blur is only described by its radius.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class BlurredTransformation : ITransformation
    {
        public double Radius { get; set; }
    }
}
