/*
 * Wraps the checkout endpoint's payment calls: a GET for a client token and a POST that sends a
 * BraintreePaymentRequest and reads back a BraintreePaymentResponse, both through the web request
 * provider without caching. The two data classes define the JSON shapes of that POST, with
 * camelCase names fixed by JsonProperty attributes.
 */
using TalveVio.Mobile.Utilities;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace TalveVio.Mobile.Services.Remote
{
    class BraintreePaymentService : IBraintreePaymentService
    {
        const string BraintreeAPIClientTokenUrl = "ws/payment/client-token";
        const string BraintreeAPICompleteTrasactionUrl = "/ws/payment/pay";

        readonly ISettingService settingService;
        readonly IWebRequestProvider webRequestProvider;


        public BraintreePaymentService(ISettingService settingService, IWebRequestProvider webRequestProvider)
        {
            this.settingService = settingService;
            this.webRequestProvider = webRequestProvider;
        }

        public async Task<BraintreePaymentResponse> CompleteTransactionPayment(BraintreePaymentRequest request, string authToken)
        {
            // Paths here are joined to settingService.CheckoutEndPoint, not the book store
            // endpoint used by BraintreeBookPurchaseService.
            string uri = UriHelper.CombineUri(settingService.CheckoutEndPoint, BraintreeAPICompleteTrasactionUrl);
            return await webRequestProvider.PostAsync<BraintreePaymentRequest, BraintreePaymentResponse>(uri, request).ConfigureAwait(false);
        }

        public async Task<string> CreateClientTokenAsync(string authToken)
        {
            string uri = UriHelper.CombineUri(settingService.CheckoutEndPoint, BraintreeAPIClientTokenUrl);
            return await webRequestProvider.GetAsync<string>(uri).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Amount is a 16-bit integer here, beside a decimal UnitPrice; the remaining fields match
    /// BraintreePurchaseRequest, which has no unitPrice.
    /// </summary>
    class BraintreePaymentRequest
    {
        [JsonProperty("amount")]
        public Int16 Amount { get; set; }
        [JsonProperty("bookId")]
        public string BookId { get; set; }
        [JsonProperty("deviceData")]
        public string DeviceData { get; set; }
        [JsonProperty("paymentMethodNonce")]
        public string PaymentMethodNonce { get; set; }
        [JsonProperty("paymentType")]
        public string PaymentType { get; set; }
        [JsonProperty("unitPrice")]
        public decimal UnitPrice { get; set; }
    }

    class BraintreePaymentResponse
    {
        [JsonProperty("isSuccess")]
        public bool IsSuccess { get; set; }
        [JsonProperty("messageCode")]
        public string MessageCode { get; set; }
        [JsonProperty("transactionId")]
        public string TransactionId { get; set; }
    }
}
