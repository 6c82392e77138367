/*
 * Read-only view of a download: its identifier, its current status and its source URL.
 */
namespace TalveVio.DownloaderPlugin
{
    public interface IFileDownloadTask
    {
        string Identifier { get; }

        DownloadFileStatus Status { get; }

        string Url { get; }
    }
}
