// Stand-in for the app's REST API and blob storage (not the real backend): a checkout opened for
// one book; it stays unpaid, since this stand-in takes no payments.
namespace BookServer
{
    public class CheckoutRecord
    {
        public string SessionId { get; } = "cs_" + Guid.NewGuid().ToString("N");

        public string UserId { get; set; }

        public string BookId { get; set; }

        public string CurrencyType { get; set; }

        public string Provider { get; set; }

        public string Status { get; set; } = "unpaid";
    }
}
