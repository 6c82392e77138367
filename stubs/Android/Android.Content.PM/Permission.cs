// Stand-in for Android.Content.PM.Permission (Mono.Android; not the real library): the grant
// results handed to OnRequestPermissionsResult.
namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}
