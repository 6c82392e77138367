/*
 * Carries the identifier of a failed download and the message of the exception that ended it.
 */
using System;

namespace TalveVio.DownloaderPlugin
{
    public class DownloadErrorEventArgs : EventArgs
    {
        public DownloadErrorEventArgs(string identifier, string errorText)
        {
            Identifier = identifier;
            ErrorText = errorText;
        }

        public string ErrorText { get; }

        public string Identifier { get; }
    }
}
