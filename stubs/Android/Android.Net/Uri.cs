// Stand-in for Android.Net.Uri (Mono.Android; not the real library).
namespace Android.Net
{
    public class Uri
    {
        private readonly string text;

        private Uri(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// The query after '?', as written (not decoded); null when there is none.
        /// </summary>
        public string EncodedQuery
        {
            get
            {
                var start = text.IndexOf('?');
                var end = text.IndexOf('#');
                return start < 0 ? null : text.Substring(start + 1, (end > start ? end : text.Length) - start - 1);
            }
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => text;
    }
}
