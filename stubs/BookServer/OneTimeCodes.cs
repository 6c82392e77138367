// Stand-in for the app's REST API and blob storage (not the real backend): one-time codes. The
// SMS and mail gateway is this server's console: each code is printed on stdout as one line
//   code for <recipient>: <six digits>
using System.Security.Cryptography;

namespace BookServer
{
    public class OneTimeCodes
    {
        private const int MaxFailedTries = 5;
        private static readonly TimeSpan Lifetime = TimeSpan.FromMinutes(10);

        private readonly Dictionary<string, OneTimeCode> codes = new Dictionary<string, OneTimeCode>();

        /// <summary>
        /// Sends a new code for the purpose ("login", "signup", "delete", ...); an earlier one for
        /// the same recipient and purpose stops working.
        /// </summary>
        public void Send(string purpose, string recipient, UserProfileBody pendingProfile = null)
        {
            var code = new OneTimeCode
            {
                Code = RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6"),
                Expires = DateTime.UtcNow + Lifetime,
                PendingProfile = pendingProfile,
            };
            lock (codes)
            {
                codes[Key(purpose, recipient)] = code;
            }
            Console.WriteLine($"code for {recipient.Trim()}: {code.Code}");
        }

        /// <summary>
        /// The code's entry if it is the one sent and still fresh; it is then used up. Too many
        /// wrong tries use it up as well.
        /// </summary>
        public OneTimeCode Use(string purpose, string recipient, string code)
        {
            lock (codes)
            {
                var key = Key(purpose, recipient);
                if (!codes.TryGetValue(key, out var sent) || sent.Expires <= DateTime.UtcNow)
                {
                    return null;
                }
                if (sent.Code != code?.Trim())
                {
                    if (++sent.FailedTries >= MaxFailedTries)
                    {
                        codes.Remove(key);
                    }
                    return null;
                }
                codes.Remove(key);
                return sent;
            }
        }

        private static string Key(string purpose, string recipient) => purpose + "|" + recipient?.Trim().ToLowerInvariant();
    }
}
