// Stand-in for the app's REST API and blob storage (not the real backend): what a verified access
// token says: whose it is and which session issued it.
namespace BookServer
{
    public record AccessClaims(string UserId, string SessionId);
}
