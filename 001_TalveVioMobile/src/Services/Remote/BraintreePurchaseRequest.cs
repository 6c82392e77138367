/*
 * The JSON body posted by PurchaseEbookAsync; Amount is a decimal, unlike the 16-bit Amount of
 * BraintreePaymentRequest, and there is no unitPrice field.
 */
namespace TalveVio.Mobile.Services.Remote
{
    public class BraintreePurchaseRequest
    {
        [Newtonsoft.Json.JsonProperty("amount")]
        public decimal Amount { get; set; }

        [Newtonsoft.Json.JsonProperty("bookId")]
        public string BookId { get; set; }

        [Newtonsoft.Json.JsonProperty("deviceData")]
        public string DeviceData { get; set; }

        [Newtonsoft.Json.JsonProperty("paymentMethodNonce")]
        public string PaymentMethodNonce { get; set; }

        [Newtonsoft.Json.JsonProperty("paymentType")]
        public string PaymentType { get; set; }
    }
}
