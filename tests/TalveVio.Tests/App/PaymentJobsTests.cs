/*
 * Exercises the ways of getting a book against the test server, mostly with fresh users from
 * SignInNewUserAsync, whose shelves start empty. Checkout runs a payment command and returns the
 * newest entry in Launcher.OpenedUris, the pages the app opened outside itself. AssertShelfHolds
 * refreshes the shelf from the server and compares its ids with an exact list. The paid-return
 * test marks its own checkout session paid on the server, then replays the app's return link as an
 * Android intent through ActivityHost.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Android.Content;
using TalveVio.Mobile.Services.Remote;
using TalveVio.Mobile.Services.Remote.Payment;
using TalveVio.Mobile.ViewModels;
using TalveVio.Mobile.ViewModels.Store;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace TalveVio.Tests.App
{
    /// <summary>
    /// Getting books: a free one onto the shelf, and the payment paths, which all answer unpaid,
    /// so the shelf stays as it was until a checkout is paid and links back.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class PaymentJobsTests
    {
        private readonly AppFixture app;

        public PaymentJobsTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public async Task FreeBookIsAddedToTheShelf()
        {
            await app.SignInNewUserAsync();
            var detail = app.OpenFromSearch<BookDetailViewModel>("Beekeeping", Seed.Beekeeping);
            app.WaitUntil(() => detail.ShowAddToShelf, "the add-to-shelf button");

            app.Execute(detail.AddToShelfCommand);

            var shelf = app.Resolve<ShelfViewModel>();
            // The add-to-shelf button must also disappear once the book is on the shelf.
            app.WaitUntil(() => shelf.BooksInShelf.Any(x => x.Id == Seed.Beekeeping) && !detail.ShowAddToShelf, "the book on the shelf");
        }

        [Fact]
        public async Task CardCheckoutOpensTheProviderAndTheShelfStaysAsItWas()
        {
            await app.SignInNewUserAsync();
            // UseCurrency sets the price currency: the card path is tested in USD and Telebirr in
            // ETB.
            app.UseCurrency("USD");
            var detail = app.OpenFromSearch<BookDetailViewModel>("Highland Rain", Seed.HighlandRain);
            app.WaitUntil(() => detail.ShowBuyButton, "the buy button");
            Assert.Equal("USD", app.OnUi(() => detail.CurrentEbook.Price.CurrencyType));
            app.Execute(detail.TogglePaymentWindowCommand);
            app.OnUi(() => detail.AgreeToTermsOfSale = true);

            var checkout = Checkout(detail.PayWithCreditCardCommand);

            Assert.StartsWith(app.Server.BaseUrl + "checkout/", checkout);
            AssertShelfHolds();
        }

        [Fact]
        public async Task TelebirrWaitsForTheTermsThenOpensAfroBirrAndTheShelfStaysAsItWas()
        {
            await app.SignInNewUserAsync();
            app.UseCurrency("ETB");
            var detail = app.OpenFromSearch<BookDetailViewModel>("Counting Stars", Seed.CountingStars);
            app.WaitUntil(() => detail.ShowBuyButton, "the buy button");
            app.Execute(detail.TogglePaymentWindowCommand);

            // Without AgreeToTermsOfSale, the Telebirr command must open no instructions page; the
            // page appears only after the terms are agreed and the command runs again.
            app.Execute(detail.PayWithTeleBirrCommand);
            Assert.Null(app.ViewModel<TelebirrInstructionsViewModel>());
            app.OnUi(() => detail.AgreeToTermsOfSale = true);
            app.Execute(detail.PayWithTeleBirrCommand);
            app.WaitUntil(() => app.ViewModel<TelebirrInstructionsViewModel>() != null, "the Telebirr steps");
            // Closing the Telebirr instructions is what opens the checkout page.
            var checkout = Checkout(app.ViewModel<TelebirrInstructionsViewModel>().CloseInstructionsCommand);

            Assert.StartsWith(app.Server.BaseUrl + "checkout/", checkout);
            AssertShelfHolds();
        }

        [Fact]
        public async Task BraintreeGivesClientTokensAndAnswersUnpaid()
        {
            app.SignIn(Seed.ReaderEmail, Seed.ReaderPassword);
            var purchases = app.Resolve<IBraintreeBookPurchaseService>();
            var payments = app.Resolve<IBraintreePaymentService>();

            Assert.NotEmpty(await purchases.GetPaymentGatewayClientTokenAsync());
            Assert.NotEmpty(await payments.CreateClientTokenAsync(null));
            // Both Braintree services give non-empty client tokens, but both payment calls report
            // failure with the code unpaid, and the reader's shelf still holds only SaltRoad.
            var purchase = await purchases.PurchaseEbookAsync(new BraintreePurchaseRequest { Amount = 3.5m, BookId = Seed.HighlandRain, PaymentMethodNonce = "nonce" });
            var payment = await payments.CompleteTransactionPayment(new BraintreePaymentRequest { Amount = 1, BookId = Seed.MarketDay, UnitPrice = 5.99m }, null);

            Assert.Equal((false, "unpaid"), (purchase.IsSuccess, purchase.MessageCode));
            Assert.Equal((false, "unpaid"), (payment.IsSuccess, payment.MessageCode));
            AssertShelfHolds(Seed.SaltRoad);
        }

        [Fact]
        public async Task ReturnLinkOfAPaidCheckoutRefreshesTheShelf()
        {
            await app.SignInNewUserAsync();
            var checkout = await app.Resolve<ICheckoutService>().CreateCheckoutSessionAsync(new CreateCheckoutSessionRequest { BookId = Seed.HighlandRain, CurrencyType = "USD" });
            // The session id is everything after the last slash of the checkout URL, so
            // .../checkout/abc gives abc.
            await app.Server.MarkPaidAsync(checkout.Url.Substring(checkout.Url.LastIndexOf('/') + 1));

            // Delivering the app's return link as a new Android intent must be enough for the
            // shelf to fetch the book marked paid.
            ActivityHost.NewIntent(new Intent(Intent.ActionView).SetData(Android.Net.Uri.Parse("talvevioapp://checkout?refreshUserShelf")));

            var shelf = app.Resolve<ShelfViewModel>();
            app.WaitUntil(() => shelf.BooksInShelf.Any(x => x.Id == Seed.HighlandRain), "the bought book on the shelf");
        }

        [Fact]
        public async Task PaidBookFileIsRefusedToAUserWhoHasNotBoughtIt()
        {
            app.SignIn(Seed.ReaderEmail, Seed.ReaderPassword);
            var book = await app.Resolve<IBookStoreService>().GetBookByIdAsync(Seed.HighlandRain);

            // Both the download URI and the stream metadata must fail with
            // WebServiceRequestException for a reader who has not bought HighlandRain, even though
            // the store returns the book itself.
            await Assert.ThrowsAsync<WebServiceRequestException>(() => app.Resolve<IRemoteFileStorageService>().GetEbookFileDownloadUriAsync(book.BookFileUri));
            await Assert.ThrowsAsync<WebServiceRequestException>(() => app.Resolve<IEbookStreamService>().GetEbookMetadataAsync(book.Id, book.BookFileUri));
        }

        /// <summary>
        /// Runs the payment command and gives the page it opens outside the app.
        /// </summary>
        private string Checkout(ICommand pay)
        {
            // Counting the opened URIs first lets the wait notice the new one even after earlier
            // tests opened pages, and the last entry is then this checkout.
            var opened = Launcher.OpenedUris.Count;
            app.Execute(pay);
            app.WaitUntil(() => Launcher.OpenedUris.Count > opened, "the checkout opens");
            return Launcher.OpenedUris.Last().ToString();
        }

        /// <summary>
        /// The shelf, refreshed from the server, holds these books only.
        /// </summary>
        private void AssertShelfHolds(params string[] ids)
        {
            var shelf = app.Resolve<ShelfViewModel>();
            // The refresh comes first so the list reflects the server; the comparison is exact and
            // ordered, and no ids means the shelf must be empty.
            app.Execute(shelf.RefreshShelfCommand);
            app.WaitUntil(() => !shelf.IsRefreshingShelf, "the shelf refreshes");
            Assert.Equal(ids, app.OnUi(() => shelf.BooksInShelf.Select(x => x.Id).ToArray()));
        }
    }
}
