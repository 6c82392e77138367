// Stand-in for FFImageLoading.Forms.Platform (the Android renderer of FFImageLoading.Forms; not
// the real library). There is no native renderer to register here, so Init does nothing.
namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}
