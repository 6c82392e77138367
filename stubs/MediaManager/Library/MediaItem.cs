// Stand-in for MediaManager.Library.MediaItem (not the real library).
using System;

namespace MediaManager.Library
{
    public class MediaItem : IMediaItem
    {
        public MediaItem()
        {
        }

        public MediaItem(string uri)
        {
            MediaUri = uri;
        }

        public string MediaUri { get; set; }

        public string Title { get; set; }

        public TimeSpan Duration { get; set; }
    }
}
