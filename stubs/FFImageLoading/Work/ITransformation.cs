// Stand-in for FFImageLoading (not the real library): the element type of
// FFImageLoading.Forms.CachedImage.Transformations. Nothing draws images here, so a
// transformation only carries its settings.
namespace FFImageLoading.Work
{
    public interface ITransformation
    {
    }
}
