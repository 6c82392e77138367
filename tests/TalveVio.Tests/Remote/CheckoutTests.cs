using System.Threading.Tasks;
using TalveVio.Mobile.Services.Remote;
using Xunit;

namespace TalveVio.Tests.Remote
{
    /// <summary>
    /// Payments and checkouts answer unpaid, and nothing reaches the shelf.
    /// </summary>
    [Collection(ServerCollection.Name)]
    public class CheckoutTests
    {
        private readonly AppServices app = new AppServices();

        [Fact]
        public async Task EveryPaymentPathAnswersUnpaidAndTheShelfStaysEmpty()
        {
            await app.NewSignedInUserAsync();
            var request = new CreateCheckoutSessionRequest { BookId = Seed.HighlandRain, CurrencyType = "USD" };

            var stripe = await app.Checkout.CreateCheckoutSessionAsync(request);
            var afroBirr = await app.AfroBirr.CreateCheckoutAsync(new CreateCheckoutSessionRequest { BookId = Seed.MarketDay, CurrencyType = "ETB" });
            var purchase = await app.Braintree.PurchaseEbookAsync(new BraintreePurchaseRequest { Amount = 3.5m, BookId = Seed.HighlandRain, PaymentMethodNonce = "nonce" });
            var payment = await app.BraintreePayments.CompleteTransactionPayment(new BraintreePaymentRequest { Amount = 1, BookId = Seed.MarketDay, UnitPrice = 5.99m }, null);

            Assert.StartsWith(app.Settings.CheckoutEndPoint + "checkout/", stripe.Url);
            Assert.StartsWith(app.Settings.CheckoutEndPoint + "checkout/", afroBirr.Url);
            Assert.NotEmpty(await app.Braintree.GetPaymentGatewayClientTokenAsync());
            Assert.NotEmpty(await app.BraintreePayments.CreateClientTokenAsync(null));
            Assert.Equal((false, "unpaid"), (purchase.IsSuccess, purchase.MessageCode));
            Assert.Equal((false, "unpaid"), (payment.IsSuccess, payment.MessageCode));
            Assert.Empty(await app.BookShelf.GetBookShelfAsync());
            Assert.False(await app.BookShelf.CheckBookInUserShelfAsync(Seed.HighlandRain));
        }
    }
}
