// Stand-in for the app's REST API and blob storage (not the real backend): starts, refreshes and
// ends sign-in sessions, and finds the user behind a bearer token.
namespace BookServer
{
    public class SessionService
    {
        private static readonly TimeSpan RefreshTokenLifetime = TimeSpan.FromDays(30);

        private readonly ServerState state;
        private readonly TokenService tokens;

        public SessionService(ServerState state, TokenService tokens)
        {
            this.state = state;
            this.tokens = tokens;
        }

        /// <summary>
        /// A new session for the user. notBefore and expires default to a
        /// token valid from now for the configured lifetime.
        /// </summary>
        public LogInReply Start(UserAccount user, DateTime? notBefore = null, DateTime? expires = null)
        {
            var refreshToken = TokenService.NewRefreshToken();
            var session = new SessionRecord
            {
                UserId = user.Id,
                RefreshTokenHash = TokenService.HashRefreshToken(refreshToken),
                RefreshExpires = DateTime.UtcNow + RefreshTokenLifetime,
            };
            lock (state.Gate)
            {
                state.Sessions[session.Id] = session;
            }
            var accessToken = tokens.IssueAccessToken(user, session.Id, notBefore ?? DateTime.UtcNow, expires ?? DateTime.UtcNow + tokens.AccessTokenLifetime);
            return new LogInReply(accessToken, refreshToken, user.FullName, true, false, null);
        }

        /// <summary>
        /// New tokens for a refresh token that belongs to the (expired) access token's session and
        /// has not been used or revoked; the old refresh token stops working. Null otherwise.
        /// </summary>
        public TokenReply Refresh(RefreshBody body)
        {
            var claims = tokens.ReadAccessToken(body?.ExpiredAccessToken, false);
            lock (state.Gate)
            {
                if (claims == null || !state.Sessions.TryGetValue(claims.SessionId, out var session)
                    || session.RefreshTokenHash != TokenService.HashRefreshToken(body.RefreshToken) || session.RefreshExpires <= DateTime.UtcNow)
                {
                    return null;
                }
                var user = state.FindUserById(session.UserId);
                if (user == null)
                {
                    return null;
                }
                var refreshToken = TokenService.NewRefreshToken();
                session.RefreshTokenHash = TokenService.HashRefreshToken(refreshToken);
                session.RefreshExpires = DateTime.UtcNow + RefreshTokenLifetime;
                var now = DateTime.UtcNow;
                return new TokenReply(tokens.IssueAccessToken(user, session.Id, now, now + tokens.AccessTokenLifetime), refreshToken);
            }
        }

        /// <summary>
        /// The signed-in user of an "Authorization: Bearer" header whose token is valid now and
        /// whose session is still open, or null.
        /// </summary>
        public UserAccount Authenticate(string authorization)
        {
            var claims = tokens.ReadAccessToken(BearerToken(authorization), true);
            lock (state.Gate)
            {
                return claims != null && state.Sessions.TryGetValue(claims.SessionId, out var session) && session.UserId == claims.UserId
                    ? state.FindUserById(claims.UserId)
                    : null;
            }
        }

        /// <summary>
        /// Ends the session of a valid access token, which revokes its refresh token.
        /// </summary>
        public void End(string authorization)
        {
            var claims = tokens.ReadAccessToken(BearerToken(authorization), false);
            lock (state.Gate)
            {
                if (claims != null)
                {
                    state.Sessions.Remove(claims.SessionId);
                }
            }
        }

        private static string BearerToken(string authorization)
        {
            const string Scheme = "Bearer ";
            return authorization != null && authorization.StartsWith(Scheme, StringComparison.OrdinalIgnoreCase)
                ? authorization.Substring(Scheme.Length).Trim()
                : null;
        }
    }
}
