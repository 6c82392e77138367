namespace TalveVio.Mobile.Models
{
    /// <summary>
    /// A checkout opened with a payment provider: the page the user pays on.
    /// </summary>
    public class CheckoutSession
    {
        public string Url { get; set; }
    }
}
