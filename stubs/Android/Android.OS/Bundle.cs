// Stand-in for Android.OS.Bundle (Mono.Android; not the real library): the saved-state bundle
// passed to OnCreate and Forms.Init. Nothing reads it yet.
namespace Android.OS
{
    public sealed class Bundle
    {
    }
}
