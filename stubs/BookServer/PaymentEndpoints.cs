// Stand-in for the app's REST API and blob storage (not the real backend): payments and checkouts
// (Braintree, Stripe, AfroBirr/Telebirr). No payment is ever taken: every call answers unpaid and
// no book is added. Only the --test-hooks route may mark a checkout paid.
namespace BookServer
{
    public static class PaymentEndpoints
    {
        public static void MapPayments(this WebApplication app)
        {
            app.MapGet("ws/payment/client-token", () => Results.Json("stand-in-client-token-" + Guid.NewGuid().ToString("N"))).RequireBearer();
            app.MapPost("ws/payment/pay", (PaymentBody body) => new PaymentReply(false, "unpaid", null)).RequireBearer();
            app.MapPost("ws/checkout/create-session", (CheckoutBody body, HttpContext context, ServerState state) => Open(body, "stripe", context, state)).RequireBearer();
            app.MapPost("ws/checkout/afrobirr", (CheckoutBody body, HttpContext context, ServerState state) => Open(body, "afrobirr", context, state)).RequireBearer();
            // The page the app opens in the browser for a checkout.
            app.MapGet("checkout/{sessionId}", (string sessionId, ServerState state) =>
            {
                lock (state.Gate)
                {
                    return state.Checkouts.TryGetValue(sessionId, out var checkout)
                        ? Results.Text($"Checkout {checkout.SessionId} for \"{state.FindBook(checkout.BookId).Title}\" ({checkout.CurrencyType}): {checkout.Status}. This stand-in takes no payments.\n")
                        : Results.NotFound();
                }
            });
        }

        public static CheckoutReply Reply(CheckoutRecord checkout, HttpRequest request)
        {
            return new CheckoutReply(checkout.SessionId, $"{request.BaseUrl()}/checkout/{checkout.SessionId}", checkout.Status);
        }

        /// <summary>
        /// Opens a checkout for a priced book the caller does not own yet.
        /// </summary>
        private static IResult Open(CheckoutBody body, string provider, HttpContext context, ServerState state)
        {
            lock (state.Gate)
            {
                var user = context.CurrentUser();
                var book = state.FindBook(body.BookId);
                if (book == null)
                {
                    return Results.Json(new MessageReply("No such book."), statusCode: StatusCodes.Status404NotFound);
                }
                if (book.IsFree || body.CurrencyType == null || !book.Prices.ContainsKey(body.CurrencyType) || user.Shelf.ContainsKey(book.Id))
                {
                    return Results.Json(new MessageReply("The book cannot be bought in this currency, or is on the shelf already."), statusCode: StatusCodes.Status400BadRequest);
                }
                var checkout = new CheckoutRecord { UserId = user.Id, BookId = book.Id, CurrencyType = body.CurrencyType, Provider = provider };
                state.Checkouts[checkout.SessionId] = checkout;
                return Results.Json(Reply(checkout, context.Request));
            }
        }
    }
}
