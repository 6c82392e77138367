// Stand-in for the app's REST API and blob storage (not the real backend): routes for tests only,
// mapped only when the server starts with --test-hooks: mark a checkout paid (which adds the book
// to the buyer's shelf as a purchase) and issue an already-expired access token.
namespace BookServer
{
    public static class TestHookEndpoints
    {
        public static void MapTestHooks(this WebApplication app)
        {
            app.MapPost("test/checkout/paid", (string sessionId, HttpRequest request, ServerState state) =>
            {
                lock (state.Gate)
                {
                    if (!state.Checkouts.TryGetValue(sessionId, out var checkout) || state.FindUserById(checkout.UserId) is not UserAccount user)
                    {
                        return Results.NotFound();
                    }
                    checkout.Status = "paid";
                    state.RecordPurchase(user, state.FindBook(checkout.BookId));
                    return Results.Json(PaymentEndpoints.Reply(checkout, request));
                }
            });
            app.MapPost("test/tokens/expired", (string userName, ServerState state, SessionService sessions) =>
            {
                lock (state.Gate)
                {
                    var user = state.FindUser(userName);
                    if (user == null)
                    {
                        return Results.NotFound();
                    }
                    var login = sessions.Start(user, DateTime.UtcNow.AddHours(-2), DateTime.UtcNow.AddHours(-1));
                    return Results.Json(new TokenReply(login.AccessToken, login.RefreshToken));
                }
            });
        }
    }
}
