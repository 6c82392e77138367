// Stand-in for the app's REST API and blob storage (not the real backend): marks routes that need
// a signed-in user and reads that user in their handlers.
namespace BookServer
{
    public static class Bearer
    {
        public static RouteHandlerBuilder RequireBearer(this RouteHandlerBuilder builder)
        {
            return builder.AddEndpointFilter<BearerFilter>();
        }

        public static UserAccount CurrentUser(this HttpContext context)
        {
            return (UserAccount)context.Items[typeof(UserAccount)];
        }

        /// <summary>
        /// Scheme and host the request came to, for the absolute links in replies.
        /// </summary>
        public static string BaseUrl(this HttpRequest request)
        {
            return $"{request.Scheme}://{request.Host}";
        }
    }
}
