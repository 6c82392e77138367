namespace TalveVio.DownloaderPlugin
{
    internal class FileDownloadTask : IFileDownloadTask
    {
        private volatile DownloadFileStatus status = DownloadFileStatus.Pending;

        public FileDownloadTask(string identifier, string url, string destinationPath)
        {
            Identifier = identifier;
            Url = url;
            DestinationPath = destinationPath;
        }

        public string DestinationPath { get; }

        public string Identifier { get; }

        /// <summary>
        /// Volatile, because callers poll it from other threads until the download ends.
        /// </summary>
        public DownloadFileStatus Status { get => status; set => status = value; }

        public string Url { get; }
    }
}
