/*
 * Hands out one shared download manager, created lazily the first time Current is read.
 */
using System;

namespace TalveVio.DownloaderPlugin
{
    public static class CrossDownloadManager
    {
        private static readonly Lazy<IDownloadManager> current = new Lazy<IDownloadManager>(() => new DownloadManager());

        public static IDownloadManager Current => current.Value;
    }
}
