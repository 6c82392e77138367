// Stand-in for MediaManager.IMediaManager (not the real library): the player the app and its
// audio view models drive.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using MediaManager.Library;
using MediaManager.Playback;
using MediaManager.Player;
using MediaManager.Queue;

namespace MediaManager
{
    /// <summary>
    /// Declares only part of the library's IMediaManager; its other members and events are absent
    /// here.
    /// </summary>
    public interface IMediaManager
    {
        event EventHandler<StateChangedEventArgs> StateChanged;

        event EventHandler<PositionChangedEventArgs> PositionChanged;

        IMediaQueue Queue { get; }

        MediaPlayerState State { get; }

        TimeSpan Position { get; }

        TimeSpan Duration { get; }

        float Speed { get; set; }

        void Init();

        Task<IMediaItem> Play(string uri);

        Task<IMediaItem> Play(IMediaItem mediaItem);

        Task<IMediaItem> Play(IEnumerable<IMediaItem> items);

        Task<IMediaItem> Play(FileInfo file);

        Task Play();

        Task Pause();

        Task Stop();

        Task PlayPause();

        Task SeekTo(TimeSpan position);
    }
}
