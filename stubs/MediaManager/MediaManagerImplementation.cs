// Stand-in for the MediaManager player (not the real library): nothing is played aloud. Play returns
// at once and then goes Loading -> Buffering -> Playing (after a short buffering time); the
// position advances with the wall clock times Speed while Playing, capped at the item's Duration
// when that is known (TimeSpan.Zero = unknown). At the end the next queued item starts, or the
// player stops. StateChanged and PositionChanged (every second while playing) are raised on the
// UI thread once Forms.Init has run, after the call that caused them has returned. State changes
// are printed to the device log (stderr).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MediaManager.Library;
using MediaManager.Playback;
using MediaManager.Player;
using MediaManager.Queue;

namespace MediaManager
{
    /// <summary>
    /// Every field is guarded by the one gate lock, which the queue shares, and each event is
    /// raised only after that lock is released. Position is never stored while playing: it is
    /// basePosition plus the stopwatch's elapsed time times speed, capped at the duration, so 2 s
    /// elapsed at speed 1.5 from a base of 10 s reads as 13 s. Each state change, seek or speed
    /// change folds the elapsed time into basePosition and restarts the clock. A start, a pause or
    /// a stop raises the playback counter, and the delayed Loading, Buffering and Playing steps of
    /// a start carry the count they were given, so ChangeState drops them once a later pause or
    /// stop has raised it. The one-second timer runs only while Playing; a tick that reaches the
    /// duration moves the queue index on before the next start.
    /// </summary>
    internal sealed class MediaManagerImplementation : IMediaManager
    {
        private static readonly TimeSpan bufferingTime = TimeSpan.FromMilliseconds(200);
        private static readonly TimeSpan positionInterval = TimeSpan.FromSeconds(1);

        private readonly object gate = new object();
        private readonly MediaQueue queue;
        private readonly Stopwatch clock = new Stopwatch();
        private readonly Timer positionTimer;
        private MediaPlayerState state = MediaPlayerState.Stopped;
        private TimeSpan basePosition;
        private float speed = 1;

        // Counts starts and stops, so that a start that was overtaken does not go on to Playing.
        private int playback;

        public MediaManagerImplementation()
        {
            this.queue = new MediaQueue(gate);
            this.positionTimer = new Timer(_ => OnPositionTick(), null, Timeout.Infinite, Timeout.Infinite);
        }

        public event EventHandler<StateChangedEventArgs> StateChanged;

        public event EventHandler<PositionChangedEventArgs> PositionChanged;

        public IMediaQueue Queue => queue;

        public MediaPlayerState State
        {
            get
            {
                lock (gate)
                {
                    return state;
                }
            }
        }

        public TimeSpan Position
        {
            get
            {
                lock (gate)
                {
                    return CurrentPosition();
                }
            }
        }

        public TimeSpan Duration
        {
            get
            {
                lock (gate)
                {
                    return CurrentDuration();
                }
            }
        }

        public float Speed
        {
            get
            {
                lock (gate)
                {
                    return speed;
                }
            }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(value), "The speed must be above zero.");
                }
                lock (gate)
                {
                    basePosition = CurrentPosition();
                    if (clock.IsRunning)
                    {
                        clock.Restart();
                    }
                    speed = value;
                }
            }
        }

        public void Init()
        {
        }

        public Task<IMediaItem> Play(string uri) => Play(new MediaItem(uri));

        public Task<IMediaItem> Play(FileInfo file) => Play(new MediaItem(file.FullName));

        public Task<IMediaItem> Play(IMediaItem mediaItem) => Play(new[] { mediaItem });

        public Task<IMediaItem> Play(IEnumerable<IMediaItem> items)
        {
            lock (gate)
            {
                queue.Clear();
                foreach (var item in items)
                {
                    queue.Add(item);
                }
            }
            return StartCurrentAsync();
        }

        public Task Play()
        {
            MediaPlayerState now;
            lock (gate)
            {
                now = state;
            }
            if (now == MediaPlayerState.Paused)
            {
                ChangeState(MediaPlayerState.Playing);
            }
            else if (now == MediaPlayerState.Stopped)
            {
                return StartCurrentAsync();
            }
            return Task.CompletedTask;
        }

        public Task Pause()
        {
            lock (gate)
            {
                if (state == MediaPlayerState.Stopped || state == MediaPlayerState.Paused)
                {
                    return Task.CompletedTask;
                }
                playback++;
            }
            ChangeState(MediaPlayerState.Paused);
            return Task.CompletedTask;
        }

        public Task Stop()
        {
            lock (gate)
            {
                playback++;
            }
            ChangeState(MediaPlayerState.Stopped, position: TimeSpan.Zero);
            return Task.CompletedTask;
        }

        public Task PlayPause() => State == MediaPlayerState.Playing ? Pause() : Play();

        public Task SeekTo(TimeSpan position)
        {
            lock (gate)
            {
                var duration = CurrentDuration();
                if (position < TimeSpan.Zero)
                {
                    position = TimeSpan.Zero;
                }
                if (duration > TimeSpan.Zero && position > duration)
                {
                    position = duration;
                }
                basePosition = position;
                if (clock.IsRunning)
                {
                    clock.Restart();
                }
            }
            OnUiThread(() => PositionChanged?.Invoke(this, new PositionChangedEventArgs(position)));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Takes the current item and returns it at once; as a real player reports its state once
        /// Play has started it, Loading, Buffering and then Playing are raised after the call has
        /// returned.
        /// </summary>
        private Task<IMediaItem> StartCurrentAsync()
        {
            IMediaItem item;
            int run;
            lock (gate)
            {
                item = queue.Current;
                if (item == null)
                {
                    return Task.FromResult<IMediaItem>(null);
                }
                run = ++playback;
                basePosition = TimeSpan.Zero;
                clock.Reset();
            }
            Log($"playing {item.MediaUri}");
            _ = Task.Run(async () =>
            {
                ChangeState(MediaPlayerState.Loading, run);
                ChangeState(MediaPlayerState.Buffering, run);
                await Task.Delay(bufferingTime).ConfigureAwait(false);
                ChangeState(MediaPlayerState.Playing, run);
            });
            return Task.FromResult(item);
        }

        private void ChangeState(MediaPlayerState newState, int? run = null, TimeSpan? position = null)
        {
            lock (gate)
            {
                if (run.HasValue && run.Value != playback)
                {
                    return;
                }
                basePosition = position ?? CurrentPosition();
                clock.Reset();
                if (state == newState)
                {
                    if (state == MediaPlayerState.Playing)
                    {
                        clock.Start();
                    }
                    return;
                }
                state = newState;
                if (newState == MediaPlayerState.Playing)
                {
                    clock.Start();
                    positionTimer.Change(positionInterval, positionInterval);
                }
                else
                {
                    positionTimer.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }
            Log($"state {newState}");
            OnUiThread(() => StateChanged?.Invoke(this, new StateChangedEventArgs(newState)));
        }

        private void OnPositionTick()
        {
            TimeSpan position;
            bool ended;
            bool hasNext;
            lock (gate)
            {
                if (state != MediaPlayerState.Playing)
                {
                    return;
                }
                position = CurrentPosition();
                var duration = CurrentDuration();
                ended = duration > TimeSpan.Zero && position >= duration;
                hasNext = ended && queue.HasNext;
                if (hasNext)
                {
                    queue.CurrentIndex++;
                }
            }
            OnUiThread(() => PositionChanged?.Invoke(this, new PositionChangedEventArgs(position)));
            if (!ended)
            {
                return;
            }
            Log("finished");
            if (hasNext)
            {
                _ = StartCurrentAsync();
            }
            else
            {
                ChangeState(MediaPlayerState.Stopped);
            }
        }

        // Called under gate.
        private TimeSpan CurrentPosition()
        {
            var position = basePosition;
            if (state == MediaPlayerState.Playing)
            {
                position += TimeSpan.FromTicks((long)(clock.Elapsed.Ticks * (double)speed));
            }
            var duration = CurrentDuration();
            return duration > TimeSpan.Zero && position > duration ? duration : position;
        }

        // Called under gate.
        private TimeSpan CurrentDuration() => queue.Current?.Duration ?? TimeSpan.Zero;

        /// <summary>
        /// Raised later on the UI thread once Forms.Init has run (so never before the call that
        /// caused it has returned), else at once.
        /// </summary>
        private static void OnUiThread(Action action)
        {
            try
            {
                _ = Xamarin.Forms.Device.IsInvokeRequired;
            }
            catch (InvalidOperationException)
            {
                // Forms.Init has not run: there is no UI thread yet.
                action();
                return;
            }
            Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
        }

        private static void Log(string message) => Console.Error.WriteLine($"[MediaManager] {message}");
    }
}
