// Stand-in for Android.App.Activity (Mono.Android; not the real library): only what Forms.Init
// and Xamarin.Essentials.Platform need so far.
using Android.Content;

namespace Android.App
{
    public class Activity : Context
    {
    }
}
