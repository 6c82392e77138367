// Stand-in for the app's REST API and blob storage (not the real backend): the identity calls:
// sign-in with a password, sign-out, token refresh, password change and reset, sign-up by email,
// the profile and account deletion.
using System.Net.Mail;
using Microsoft.AspNetCore.Mvc;

namespace BookServer
{
    public static class IdentityEndpoints
    {
        private const int MaxFailedSignIns = 5;
        private static readonly string[] Currencies = { "USD", "ETB" };
        private static readonly TimeSpan LockoutTime = TimeSpan.FromMinutes(5);

        public static void MapIdentity(this WebApplication app)
        {
            app.MapPost("ws/user/login", SignIn);
            app.MapPost("ws/user/logout", (HttpContext context, SessionService sessions) =>
            {
                sessions.End(context.Request.Headers.Authorization);
                return true;
            }).RequireBearer();
            app.MapPost("ws/user/refresh-token", (RefreshBody body, SessionService sessions) =>
            {
                var tokens = sessions.Refresh(body);
                return tokens == null ? Results.Json(new MessageReply("The refresh token is not valid."), statusCode: StatusCodes.Status400BadRequest) : Results.Json(tokens);
            });
            app.MapPost("ws/user/update", ChangePassword).RequireBearer();
            app.MapPost("ws/user/init-reset", ([FromBody] string email, ServerState state, OneTimeCodes codes) => SendCode(state, codes, "reset", email, x => x.Email != null));
            app.MapPost("ws/newuser/register", SignUp);
            app.MapPost("ws/newuser/generate-code", ([FromBody] string email, ServerState state, OneTimeCodes codes) => SendCode(state, codes, "email", email, x => x.Email != null));
            app.MapGet("ws/user/profile", (HttpContext context, ServerState state) =>
            {
                lock (state.Gate)
                {
                    var user = context.CurrentUser();
                    return new UserProfileBody(user.FullName, user.Email, user.PhoneNumber, user.Country, user.Currency, user.Language, user.CanModifyCurrency);
                }
            }).RequireBearer();
            app.MapPost("ws/user/profile", UpdateProfile).RequireBearer();
            app.MapPost("ws/user/delete/request", ([FromBody] string userName, ServerState state, OneTimeCodes codes) => SendCode(state, codes, "delete", userName, x => true));
            app.MapPost("ws/user/delete/confirm", (DeletionBody body, ServerState state, OneTimeCodes codes) =>
            {
                lock (state.Gate)
                {
                    var user = state.FindUser(body.UserName);
                    if (user == null || codes.Use("delete", body.UserName, body.Code) == null)
                    {
                        return false;
                    }
                    state.DeleteUser(user);
                    return true;
                }
            });
        }

        /// <summary>
        /// Wrong credentials answer 401 with a LogInResponse body; five wrong tries in a row lock
        /// the account for a while.
        /// </summary>
        private static IResult SignIn(LoginBody body, ServerState state, SessionService sessions)
        {
            lock (state.Gate)
            {
                var user = state.FindUser(body.Email);
                if (user != null && user.LockedUntil > DateTime.UtcNow)
                {
                    return Refused(true, "Too many failed sign-ins: the account is locked for a few minutes.");
                }
                if (user == null || !PasswordHasher.Verify(body.Password, user.PasswordHash))
                {
                    if (user != null && ++user.FailedSignIns >= MaxFailedSignIns)
                    {
                        user.FailedSignIns = 0;
                        user.LockedUntil = DateTime.UtcNow + LockoutTime;
                    }
                    return Refused(false, "The email or password is wrong.");
                }
                user.FailedSignIns = 0;
                return Results.Json(sessions.Start(user));
            }
        }

        private static IResult Refused(bool lockedOut, string message)
        {
            return Results.Json(new LogInReply(null, null, null, false, lockedOut, message), statusCode: StatusCodes.Status401Unauthorized);
        }

        private static PasswordChangeReply ChangePassword(PasswordChangeBody body, HttpContext context, ServerState state)
        {
            lock (state.Gate)
            {
                var user = context.CurrentUser();
                if (!PasswordHasher.Verify(body.OldPassword, user.PasswordHash))
                {
                    return new PasswordChangeReply(false, "The old password is wrong.");
                }
                if (!PasswordHasher.IsComplexEnough(body.NewPassword))
                {
                    return new PasswordChangeReply(false, "The new password needs eight characters or more, with a letter and a digit.");
                }
                user.PasswordHash = PasswordHasher.Hash(body.NewPassword);
                return new PasswordChangeReply(true, null);
            }
        }

        /// <summary>
        /// Answers a SignUpResponse member name as a JSON string; the account can sign in at once,
        /// and a confirmation code goes to the mailbox.
        /// </summary>
        private static IResult SignUp(SignUpBody body, ServerState state, OneTimeCodes codes)
        {
            string outcome;
            lock (state.Gate)
            {
                if (!MailAddress.TryCreate(body.Email?.Trim(), out var address) || string.IsNullOrEmpty(body.Password))
                {
                    outcome = "Failed";
                }
                else if (state.FindUser(address.Address) != null)
                {
                    outcome = "DuplicateEmail";
                }
                else if (!PasswordHasher.IsComplexEnough(body.Password))
                {
                    outcome = "PasswordComplexity";
                }
                else
                {
                    state.Users.Add(new UserAccount { Email = address.Address, FullName = body.FullName, PasswordHash = PasswordHasher.Hash(body.Password) });
                    codes.Send("email", address.Address);
                    outcome = "Succeeded";
                }
            }
            return Results.Json(outcome);
        }

        private static bool UpdateProfile(UserProfileBody body, HttpContext context, ServerState state)
        {
            lock (state.Gate)
            {
                var user = context.CurrentUser();
                var currency = body.Currency ?? user.Currency;
                if (string.IsNullOrWhiteSpace(body.FullName) || !Currencies.Contains(currency) || (currency != user.Currency && !user.CanModifyCurrency))
                {
                    return false;
                }
                user.FullName = body.FullName.Trim();
                user.Country = body.Country ?? user.Country;
                user.Language = body.Language ?? user.Language;
                user.Currency = currency;
                return true;
            }
        }

        /// <summary>
        /// Sends a code to an existing account that the filter accepts; false when there is none.
        /// </summary>
        private static bool SendCode(ServerState state, OneTimeCodes codes, string purpose, string userName, Func<UserAccount, bool> filter)
        {
            lock (state.Gate)
            {
                var user = state.FindUser(userName);
                if (user == null || !filter(user))
                {
                    return false;
                }
                codes.Send(purpose, userName);
                return true;
            }
        }
    }
}
