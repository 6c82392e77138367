// Stand-in for MediaManager.Player.MediaPlayerState (not the real library).
namespace MediaManager.Player
{
    public enum MediaPlayerState
    {
        Stopped,
        Loading,
        Buffering,
        Playing,
        Paused
    }
}
