/*
 * Carries a download's identifier and how much of it has arrived, as a percentage of received
 * bytes over the reported length.
 */
using System;

namespace TalveVio.DownloaderPlugin
{
    public class DownloadProgressEventArgs : EventArgs
    {
        public DownloadProgressEventArgs(string identifier, float percentage)
        {
            Identifier = identifier;
            Percentage = percentage;
        }

        public string Identifier { get; }

        /// <summary>
        /// From 0 to 100.
        /// </summary>
        public float Percentage { get; }
    }
}
