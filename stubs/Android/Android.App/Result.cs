// Stand-in for Android.App.Result (Mono.Android; not the real library).
namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }
}
