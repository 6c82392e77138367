// Stand-in for Android.Content.ContentResolver (Mono.Android; not the real library).
namespace Android.Content
{
    public class ContentResolver
    {
    }
}
