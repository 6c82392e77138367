// Stand-in for the app's REST API and blob storage (not the real backend): signs and checks the
// JWT access tokens (HS256, with nbf and exp), refresh tokens and the signed file links. The keys
// are made at start, so tokens of an earlier run are refused.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.WebUtilities;

namespace BookServer
{
    public class TokenService
    {
        public static readonly TimeSpan FileLinkLifetime = TimeSpan.FromMinutes(15);
        private const string Issuer = "talvevio-book-server";

        private readonly byte[] linkKey = RandomNumberGenerator.GetBytes(32);
        private readonly byte[] signingKey = RandomNumberGenerator.GetBytes(32);

        public TokenService(ServerOptions options)
        {
            this.AccessTokenLifetime = options.AccessTokenLifetime;
        }

        public TimeSpan AccessTokenLifetime { get; }

        public string IssueAccessToken(UserAccount user, string sessionId, DateTime notBefore, DateTime expires)
        {
            var header = Encode(JsonSerializer.SerializeToUtf8Bytes(new Dictionary<string, string> { ["alg"] = "HS256", ["typ"] = "JWT" }));
            var payload = Encode(JsonSerializer.SerializeToUtf8Bytes(new Dictionary<string, object>
            {
                ["iss"] = Issuer,
                ["sub"] = user.Id,
                ["sid"] = sessionId,
                ["name"] = user.FullName ?? string.Empty,
                ["iat"] = ToUnix(DateTime.UtcNow),
                ["nbf"] = ToUnix(notBefore),
                ["exp"] = ToUnix(expires),
            }));
            return header + "." + payload + "." + Sign(signingKey, header + "." + payload);
        }

        /// <summary>
        /// The claims of a token signed here, or null. With checkLifetime false an expired token
        /// still reads, as the refresh call needs.
        /// </summary>
        public AccessClaims ReadAccessToken(string token, bool checkLifetime)
        {
            var parts = token?.Split('.');
            if (parts == null || parts.Length != 3 || !SignatureMatches(signingKey, parts[0] + "." + parts[1], parts[2]))
            {
                return null;
            }
            using var payload = JsonDocument.Parse(WebEncoders.Base64UrlDecode(parts[1]));
            var root = payload.RootElement;
            var now = ToUnix(DateTime.UtcNow);
            if (checkLifetime && (root.GetProperty("nbf").GetInt64() > now + 5 || root.GetProperty("exp").GetInt64() <= now))
            {
                return null;
            }
            return new AccessClaims(root.GetProperty("sub").GetString(), root.GetProperty("sid").GetString());
        }

        public static string NewRefreshToken()
        {
            return Encode(RandomNumberGenerator.GetBytes(32));
        }

        public static string HashRefreshToken(string refreshToken)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(refreshToken ?? string.Empty)));
        }

        /// <summary>
        /// A link token for one user's file, valid for FileLinkLifetime and usable without headers.
        /// </summary>
        public string SignFileLink(string userId, string fileUri)
        {
            var payload = Encode(Encoding.UTF8.GetBytes($"{userId}|{fileUri}|{ToUnix(DateTime.UtcNow + FileLinkLifetime)}"));
            return payload + "." + Sign(linkKey, payload);
        }

        /// <summary>
        /// The user and file of an unexpired link token signed here, or null.
        /// </summary>
        public (string UserId, string FileUri)? ReadFileLink(string token)
        {
            var parts = token?.Split('.');
            if (parts == null || parts.Length != 2 || !SignatureMatches(linkKey, parts[0], parts[1]))
            {
                return null;
            }
            var fields = Encoding.UTF8.GetString(WebEncoders.Base64UrlDecode(parts[0])).Split('|');
            if (fields.Length != 3 || long.Parse(fields[2]) <= ToUnix(DateTime.UtcNow))
            {
                return null;
            }
            return (fields[0], fields[1]);
        }

        private static string Encode(byte[] data) => WebEncoders.Base64UrlEncode(data);

        private static string Sign(byte[] key, string data) => Encode(HMACSHA256.HashData(key, Encoding.ASCII.GetBytes(data)));

        private static bool SignatureMatches(byte[] key, string data, string signature)
        {
            return CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(Sign(key, data)), Encoding.ASCII.GetBytes(signature));
        }

        private static long ToUnix(DateTime time) => new DateTimeOffset(time).ToUnixTimeSeconds();
    }
}
