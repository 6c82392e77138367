namespace TalveVio.Mobile.Utilities
{
    public static class UriHelper
    {
        /// <summary>
        /// Joins a base address and a relative path with exactly one '/' between them, whether or
        /// not either side brings its own. The relative part, query included, is kept as given.
        /// </summary>
        public static string CombineUri(string baseUri, string relativeUri)
        {
            return baseUri.TrimEnd('/') + "/" + relativeUri.TrimStart('/');
        }
    }
}
