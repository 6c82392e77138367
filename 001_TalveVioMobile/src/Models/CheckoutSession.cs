namespace TalveVio.Mobile.Models
{
    /// <summary>
    /// A checkout opened with a payment provider, and whether it is paid.
    /// </summary>
    public class CheckoutSession
    {
        public string SessionId { get; set; }

        public string Url { get; set; }

        public string Status { get; set; }
    }
}
