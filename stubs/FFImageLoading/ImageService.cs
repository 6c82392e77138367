// Stand-in for FFImageLoading (not the real library). The image views of the stand-ins keep no
// image cache of their own, so invalidating it has nothing to remove.
using System.Threading.Tasks;
using FFImageLoading.Cache;

namespace FFImageLoading
{
    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        public Task InvalidateCacheAsync(CacheType cacheType)
        {
            return Task.CompletedTask;
        }

        public void InvalidateMemoryCache()
        {
        }
    }
}
