using System;
using System.Collections.Specialized;

namespace TalveVio.DownloaderPlugin
{
    public interface IDownloadManager
    {
        /// <summary>
        /// Raised when a started task joins the running downloads (Add) and when it ends (Remove).
        /// </summary>
        event NotifyCollectionChangedEventHandler CollectionChanged;

        event EventHandler<DownloadCompletedEventArgs> DownloadCompletedEvent;

        event EventHandler<DownloadErrorEventArgs> DownloadErrorEvent;

        event EventHandler<DownloadProgressEventArgs> DownloadProgressEvent;

        IFileDownloadTask CreateDownloadFileTask(string id, string url, string destinationPath);

        /// <summary>
        /// The running download with this id, or null.
        /// </summary>
        IFileDownloadTask GetDownloadTaskById(string id);

        /// <summary>
        /// Starts the download at once, or with startNow false, after the other waiting ones.
        /// </summary>
        void Start(IFileDownloadTask task, bool startNow);
    }
}
