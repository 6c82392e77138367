/*
 * JSON body pairing a book id with a currency type, sent as bookId and currencyType.
 */
namespace TalveVio.Mobile.Services.Remote
{
    public class CreateCheckoutSessionRequest
    {
        [Newtonsoft.Json.JsonProperty("bookId")]
        public string BookId { get; set; }
        [Newtonsoft.Json.JsonProperty("currencyType")]
        public string CurrencyType { get; set; }
    }
}
