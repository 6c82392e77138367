// Stand-in for the app's REST API and blob storage (not the real backend): sign-in and sign-up
// with a phone number and a one-time code (printed on the console in place of an SMS).
using System.Net.Mail;
using System.Text.RegularExpressions;

namespace BookServer
{
    public static class OtpEndpoints
    {
        private static readonly Regex PhoneNumber = new Regex(@"^\+[1-9][0-9]{7,14}$");

        public static void MapOtp(this WebApplication app)
        {
            app.MapPost("ws/otp/login/request", (PhoneBody body, ServerState state, OneTimeCodes codes) =>
            {
                lock (state.Gate)
                {
                    if (body.PhoneNumber == null || state.Users.All(x => x.PhoneNumber != body.PhoneNumber.Trim()))
                    {
                        return false;
                    }
                    codes.Send("login", body.PhoneNumber);
                    return true;
                }
            });
            app.MapPost("ws/otp/login/confirm", (PhoneCodeBody body, ServerState state, OneTimeCodes codes, SessionService sessions) =>
            {
                lock (state.Gate)
                {
                    var user = state.Users.FirstOrDefault(x => x.PhoneNumber == body.PhoneNumber?.Trim());
                    return user == null || codes.Use("login", body.PhoneNumber, body.Code) == null ? WrongCode() : sessions.Start(user);
                }
            });
            app.MapPost("ws/otp/signup/request", (UserProfileBody body, ServerState state, OneTimeCodes codes) =>
            {
                lock (state.Gate)
                {
                    if (!CanSignUp(body, state))
                    {
                        return false;
                    }
                    codes.Send("signup", body.PhoneNumber, body);
                    return true;
                }
            });
            app.MapPost("ws/otp/signup/confirm", (PhoneCodeBody body, ServerState state, OneTimeCodes codes, SessionService sessions) =>
            {
                lock (state.Gate)
                {
                    var profile = codes.Use("signup", body.PhoneNumber, body.Code)?.PendingProfile;
                    if (profile == null || !CanSignUp(profile, state))
                    {
                        return WrongCode();
                    }
                    var user = new UserAccount
                    {
                        FullName = profile.FullName.Trim(),
                        Email = string.IsNullOrWhiteSpace(profile.Email) ? null : profile.Email.Trim(),
                        PhoneNumber = profile.PhoneNumber.Trim(),
                        Country = profile.Country,
                        Currency = profile.Currency ?? "USD",
                        Language = profile.Language ?? "English",
                    };
                    state.Users.Add(user);
                    return sessions.Start(user);
                }
            });
        }

        /// <summary>
        /// A name, a phone number in international form and a known currency; the phone number
        /// and email (if any) must not belong to an account yet.
        /// </summary>
        private static bool CanSignUp(UserProfileBody profile, ServerState state)
        {
            var hasEmail = !string.IsNullOrWhiteSpace(profile.Email);
            return !string.IsNullOrWhiteSpace(profile.FullName)
                && profile.PhoneNumber != null && PhoneNumber.IsMatch(profile.PhoneNumber.Trim())
                && (profile.Currency == null || profile.Currency == "USD" || profile.Currency == "ETB")
                && (!hasEmail || MailAddress.TryCreate(profile.Email.Trim(), out _))
                && state.FindUser(profile.PhoneNumber) == null
                && (!hasEmail || state.FindUser(profile.Email) == null);
        }

        private static LogInReply WrongCode()
        {
            return new LogInReply(null, null, null, false, false, "The code is wrong or has expired.");
        }
    }
}
