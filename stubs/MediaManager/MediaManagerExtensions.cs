// Stand-in for MediaManager's extension methods (not the real library).
using MediaManager.Player;

namespace MediaManager
{
    public static class MediaManagerExtensions
    {
        public static bool IsPlaying(this IMediaManager mediaManager) => mediaManager.State == MediaPlayerState.Playing;
    }
}
