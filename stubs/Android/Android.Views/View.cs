// Stand-in for Android.Views.View (Mono.Android; not the real library).
namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public StatusBarVisibility SystemUiVisibility { get; set; }
    }
}
