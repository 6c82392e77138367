// Stand-in for MediaManager.CrossMediaManager (not the real library): the shared player.
namespace MediaManager
{
    public static class CrossMediaManager
    {
        public static IMediaManager Current { get; } = new MediaManagerImplementation();
    }
}
