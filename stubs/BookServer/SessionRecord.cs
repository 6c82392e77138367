// Stand-in for the app's REST API and blob storage (not the real backend): a signed-in session;
// its access tokens carry its id, and only the hash of its current refresh token is kept.
namespace BookServer
{
    public class SessionRecord
    {
        public string Id { get; } = Guid.NewGuid().ToString("N");

        public string UserId { get; set; }

        public string RefreshTokenHash { get; set; }

        public DateTime RefreshExpires { get; set; }
    }
}
