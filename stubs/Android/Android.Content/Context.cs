// Stand-in for Android.Content.Context (Mono.Android; not the real library): only what
// Forms.Init's signature needs so far.
namespace Android.Content
{
    public abstract class Context
    {
    }
}
