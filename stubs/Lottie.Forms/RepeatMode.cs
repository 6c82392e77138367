// Stand-in for Lottie.Forms (not the real library): how a repeated animation restarts.
namespace Lottie.Forms
{
    public enum RepeatMode
    {
        Restart,
        Reverse
    }
}
