/*
 * Carries the identifier of a download that finished and was moved into place.
 */
using System;

namespace TalveVio.DownloaderPlugin
{
    public class DownloadCompletedEventArgs : EventArgs
    {
        public DownloadCompletedEventArgs(string identifier)
        {
            Identifier = identifier;
        }

        public string Identifier { get; }
    }
}
