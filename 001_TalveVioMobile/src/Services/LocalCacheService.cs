/*
 * Manages the app's downloaded media files and on-disk cache folders. A downloaded item is stored
 * in the downloads folder as its id plus an extension picked from its book type, so lookups,
 * per-type deletion and size totals all work from file names alone. The clearing methods run their
 * file work on the thread pool. The full clear also empties the image loader's disk cache and the
 * shared key-value cache.
 */
using TalveVio.Mobile.Models;
using FFImageLoading;
using FFImageLoading.Cache;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace TalveVio.Mobile.Services
{
    public class LocalCacheService : ILocalCacheService
    {
        private const string AudioBookMediaExt = ".m4b";
        private const string EBookMediaExt = ".epub";
        private const string MagazineMediaExt = ".mag";

        private readonly ICacheService cacheService;

        /// <summary>
        /// Read once when the service is built, whereas the clear methods read the folder settings
        /// from GlobalSetting on each call.
        /// </summary>
        private readonly string LocalDownloadsPath = GlobalSetting.Instance.LocalDownloadsFolder;

        public LocalCacheService(ICacheService cacheService)
        {
            this.cacheService = cacheService;
        }

        public bool CheckLocalCacheExistById(string id, BookType type)
        {
            // Every type other than Ebook maps to the audiobook extension. Id "42" as Ebook gives
            // "42.epub", and any other type gives "42.m4b".
            return File.Exists(Path.Combine(LocalDownloadsPath, id + (type == BookType.Ebook ? EBookMediaExt : AudioBookMediaExt)));
        }

        public async Task CleanLocalTempDirectory()
        {
            // Unlike the other clear methods, an IO exception here reaches the caller through the
            // awaited task.
            await Task.Run(() => {
                ClearDirectory(GlobalSetting.Instance.LocalTempFilesFolder);
            });
        }

        /// <summary>
        /// Steps run in order, and the first exception returns false, leaving the later folders
        /// untouched.
        /// </summary>
        public async Task<bool> ClearAllLocalCacheAsync()
        {
            try {
                await ImageService.Instance.InvalidateCacheAsync(CacheType.Disk);
                await Task.Run(() => {
                    cacheService.ClearAll();
                    ClearDirectory(GlobalSetting.Instance.LocalStreamCacheFolder);
                    ClearDirectory(GlobalSetting.Instance.LocalImagesCacheFolder);
                    ClearDirectory(GlobalSetting.Instance.LocalDownloadsFolder);
                });
            }
            catch (Exception) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// GetExtension includes the dot and the comparison is case-sensitive, so "A.EPUB" is kept
        /// when e-books are cleared. A file whose delete throws is skipped and the rest are still
        /// tried. The method returns true either way, and also when the folder is missing.
        /// </summary>
        public async Task<bool> ClearLocalCacheByMediaTypeAsync(CachedMediaType mediaType)
        {
            if (Directory.Exists(LocalDownloadsPath)) {
                string[] files = Directory.GetFiles(LocalDownloadsPath);
                foreach (string file in files) {
                    try {
                        string fileExt = Path.GetExtension(file);
                        switch (mediaType) {
                            case CachedMediaType.Audio:
                                if (fileExt.Equals(AudioBookMediaExt)) {
                                    await Task.Run(() => File.Delete(file));
                                    continue;
                                }
                                break;
                            case CachedMediaType.EBook:
                                if (fileExt.Equals(EBookMediaExt)) {
                                    await Task.Run(() => File.Delete(file));
                                    continue;
                                }
                                break;
                            case CachedMediaType.Magazine:
                                if (fileExt.Equals(MagazineMediaExt)) {
                                    await Task.Run(() => File.Delete(file));
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    catch (Exception) {
                    }
                }
            }
            return true;
        }

        public async Task<bool> ClearLocalDownloadsAsync()
        {
            try {
                await Task.Run(() => {
                    ClearDirectory(GlobalSetting.Instance.LocalDownloadsFolder);
                });
            }
            catch (Exception) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sums only files with media extensions, recursing into subfolders. A missing downloads
        /// folder gives 0.
        /// </summary>
        public async Task<long> GetLocalCacheSizeAsync()
        {
            if (Directory.Exists(LocalDownloadsPath)) {
                var di = new DirectoryInfo(LocalDownloadsPath);
                return await Task.Run(() => DirSize(di));
            }
            return 0;
        }

        /// <summary>
        /// Builds the same name that CheckLocalCacheExistById tests, without checking that the file
        /// exists.
        /// </summary>
        public string GetLocalFilePathById(string id, BookType type)
        {
            return Path.Combine(LocalDownloadsPath, id + (type == BookType.Ebook ? EBookMediaExt : AudioBookMediaExt));
        }

        /// <summary>
        /// Extensions counted by DirSize: "a.mp3" of 500 bytes and "b.epub" of 300 give 800, while
        /// a file with any other extension adds nothing.
        /// </summary>
        private static readonly string[] MediatypeExtensions = new string[]{AudioBookMediaExt, ".mp4", ".mp3", EBookMediaExt, MagazineMediaExt};
 
        private static long DirSize(DirectoryInfo d)
        {
            long Size = 0;

            // Add file sizes.
            FileInfo[] fis = d.GetFiles();
            foreach (FileInfo fi in fis.Where(f => MediatypeExtensions.Contains(f.Extension))) {
                Size += fi.Length;
            }

            // Add sub-directory sizes.
            DirectoryInfo[] dis = d.GetDirectories();
            foreach (DirectoryInfo di in dis) {
                Size += DirSize(di);
            }

            return Size;
        }

        /// <summary>
        /// Empties the folder but keeps the folder itself. A missing folder does nothing, and the
        /// first delete that throws stops the rest.
        /// </summary>
        private void ClearDirectory(string path)
        {
            var directoryInfo = new DirectoryInfo(path);
            if (directoryInfo.Exists) {
                foreach (FileInfo file in directoryInfo.GetFiles()) {
                    file.Delete();
                }

                foreach (DirectoryInfo dir in directoryInfo.GetDirectories()) {
                    dir.Delete(true);
                }
            }
        }
    }
}
