// Stand-in for Android.App.NotificationManager (Mono.Android; not the real library). The app
// posts no notifications here, so there is nothing to cancel.
namespace Android.App
{
    public class NotificationManager : Java.Lang.Object
    {
        public void CancelAll()
        {
        }
    }
}
