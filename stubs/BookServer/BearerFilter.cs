// Stand-in for the app's REST API and blob storage (not the real backend): refuses a call without
// a valid access token with 401 (which makes the app refresh its tokens once), and hands the
// signed-in user to the handler.
namespace BookServer
{
    public class BearerFilter : IEndpointFilter
    {
        private readonly SessionService sessions;

        public BearerFilter(SessionService sessions)
        {
            this.sessions = sessions;
        }

        public async ValueTask<object> InvokeAsync(EndpointFilterInvocationContext context, EndpointFilterDelegate next)
        {
            var user = sessions.Authenticate(context.HttpContext.Request.Headers.Authorization);
            if (user == null)
            {
                return Results.Json(new MessageReply("Sign in first: the access token is missing, expired or revoked."), statusCode: StatusCodes.Status401Unauthorized);
            }
            context.HttpContext.Items[typeof(UserAccount)] = user;
            return await next(context);
        }
    }
}
