/*
 * Runs each started download on the thread pool and streams the HTTP body into a .part file beside
 * the destination, reporting percent progress as it goes. When the body is complete, the file is
 * swapped into place and a completed event is raised; any failure raises an error event instead.
 * Started tasks stay in an observable list, guarded by a lock, from Start until the download ends;
 * GetDownloadTaskById searches that list and CollectionChanged reports its changes. Downloads
 * started with startNow false pass through a one-slot semaphore and so run one after another,
 * while startNow true bypasses it.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace TalveVio.DownloaderPlugin
{
    /// <summary>
    /// Downloads files over HTTP. A file is written next to its destination and moved there once
    /// complete, so the destination only ever holds whole files.
    /// </summary>
    internal class DownloadManager : IDownloadManager
    {
        /// <summary>
        /// Guards every read and change of runningTasks, since Start, lookups and finished
        /// downloads reach it from different threads.
        /// </summary>
        private readonly object gate = new object();
        private readonly HttpClient httpClient = new HttpClient();
        private readonly ObservableCollection<IFileDownloadTask> runningTasks = new ObservableCollection<IFileDownloadTask>();
        /// <summary>
        /// One permit, so at most one download started with startNow false runs at a time; the
        /// others wait for it in DownloadAsync.
        /// </summary>
        private readonly SemaphoreSlim waitingTasks = new SemaphoreSlim(1, 1);

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            // Subscribers attach directly to the list's own event. Removals are therefore raised
            // on the pool thread that ran the download, not on the UI thread.
            add => runningTasks.CollectionChanged += value;
            remove => runningTasks.CollectionChanged -= value;
        }

        public event EventHandler<DownloadCompletedEventArgs> DownloadCompletedEvent;

        public event EventHandler<DownloadErrorEventArgs> DownloadErrorEvent;

        public event EventHandler<DownloadProgressEventArgs> DownloadProgressEvent;

        public IFileDownloadTask CreateDownloadFileTask(string id, string url, string destinationPath)
        {
            return new FileDownloadTask(id, url, destinationPath);
        }

        public IFileDownloadTask GetDownloadTaskById(string id)
        {
            lock (gate)
            {
                return runningTasks.FirstOrDefault(x => x.Identifier == id);
            }
        }

        public void Start(IFileDownloadTask task, bool startNow)
        {
            // The task must come from CreateDownloadFileTask; any other IFileDownloadTask fails
            // this cast with InvalidCastException.
            var fileTask = (FileDownloadTask)task;
            fileTask.Status = DownloadFileStatus.Queued;
            lock (gate)
            {
                runningTasks.Add(fileTask);
            }
            // Start returns as soon as the task is listed; results arrive only through the events.
            Task.Run(() => DownloadAsync(fileTask, startNow));
        }

        private async Task DownloadAsync(FileDownloadTask task, bool startNow)
        {
            // Bytes go to this sibling path first, so a partly written file never sits at
            // DestinationPath.
            var partialPath = task.DestinationPath + ".part";
            if (!startNow)
            {
                await waitingTasks.WaitAsync().ConfigureAwait(false);
            }
            try
            {
                task.Status = DownloadFileStatus.Running;
                Directory.CreateDirectory(Path.GetDirectoryName(task.DestinationPath));
                // ResponseHeadersRead returns once the headers arrive, so the body is streamed in
                // 81920-byte chunks instead of being buffered whole in memory.
                using (var response = await httpClient.GetAsync(task.Url, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    var length = response.Content.Headers.ContentLength;
                    using var source = await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
                    // These using declarations close source and target at the end of this block,
                    // before the move below, so the .part file is no longer open when it is
                    // renamed.
                    using var target = File.Create(partialPath);
                    var buffer = new byte[81920];
                    long received = 0;
                    int read;
                    while ((read = await source.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
                    {
                        await target.WriteAsync(buffer, 0, read).ConfigureAwait(false);
                        received += read;
                        // ContentLength is null when the server sends no length; the lifted
                        // comparison is then false and no progress is raised. Example: 250 of 1000
                        // bytes gives 25.
                        if (length > 0)
                        {
                            DownloadProgressEvent?.Invoke(this, new DownloadProgressEventArgs(task.Identifier, 100f * received / length.Value));
                        }
                    }
                }
                // File.Move does not overwrite an existing file, so any older copy at the
                // destination is deleted first.
                File.Delete(task.DestinationPath);
                File.Move(partialPath, task.DestinationPath);
                task.Status = DownloadFileStatus.Completed;
                DownloadCompletedEvent?.Invoke(this, new DownloadCompletedEventArgs(task.Identifier));
            }
            catch (Exception ex)
            {
                // Drops whatever part was written, so the next attempt starts from a new file.
                File.Delete(partialPath);
                task.Status = DownloadFileStatus.Failed;
                DownloadErrorEvent?.Invoke(this, new DownloadErrorEventArgs(task.Identifier, ex.Message));
            }
            finally
            {
                lock (gate)
                {
                    // The task is removed on success and failure alike, so GetDownloadTaskById
                    // stops finding it once it ends.
                    runningTasks.Remove(task);
                }
                // Only a download that waited on the semaphore gives the permit back, which keeps
                // the count at one.
                if (!startNow)
                {
                    waitingTasks.Release();
                }
            }
        }
    }
}
