// Stand-in for Android.App.Application (Mono.Android; not the real library): the application
// context, made with the first activity.
namespace Android.App
{
    public class Application
    {
        public static Android.Content.Context Context { get; internal set; }
    }
}
