// Stand-in for MediaManager.Library.IMediaItem (not the real library): a track; Duration is
// TimeSpan.Zero when unknown.
using System;

namespace MediaManager.Library
{
    public interface IMediaItem
    {
        string MediaUri { get; set; }

        string Title { get; set; }

        TimeSpan Duration { get; set; }
    }
}
