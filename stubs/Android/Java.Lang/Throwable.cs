// Stand-in for Java.Lang.Throwable (Mono.Android; not the real library).
namespace Java.Lang
{
    public class Throwable : System.Exception
    {
        public Throwable(string message) : base(message)
        {
        }
    }
}
