// Stand-in for MediaManager.Queue.IMediaQueue (not the real library): the tracks to play and the
// one playing now (null when the queue is empty).
using System.Collections.Generic;
using MediaManager.Library;

namespace MediaManager.Queue
{
    public interface IMediaQueue : IList<IMediaItem>
    {
        IMediaItem Current { get; }
    }
}
