/*
 * Manages downloaded files on the device. It checks for and locates a file by id and book type,
 * measures the cache, and clears it whole, by media type, or downloads only.
 */
using System.Threading.Tasks;
using TalveVio.Mobile.Models;

namespace TalveVio.Mobile.Services
{
    public interface ILocalCacheService
    {
        bool CheckLocalCacheExistById(string id, BookType type);

        Task CleanLocalTempDirectory();

        Task<bool> ClearAllLocalCacheAsync();

        Task<bool> ClearLocalCacheByMediaTypeAsync(CachedMediaType mediaType);

        Task<bool> ClearLocalDownloadsAsync();

        Task<long> GetLocalCacheSizeAsync();

        string GetLocalFilePathById(string id, BookType type);
    }
}
