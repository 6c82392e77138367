/*
 * Lifecycle states that a file download task can report through Status.
 */
namespace TalveVio.DownloaderPlugin
{
    public enum DownloadFileStatus
    {
        Pending,
        Queued,
        Running,
        Paused,
        Completed,
        Canceled,
        Failed
    }
}
