// Stand-in for Java.Lang.Object (Mono.Android; not the real library).
namespace Java.Lang
{
    public class Object
    {
    }
}
