/*
 * Calls the book store payment endpoints: a GET fetches a payment gateway client token as a
 * string, and a POST sends a BraintreePurchaseRequest and returns the server's
 * BraintreePurchaseConfirmation. Nothing is cached and connectivity is not checked, so both calls
 * go straight to the web provider.
 */
using System;
using System.Threading.Tasks;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Utilities;

namespace TalveVio.Mobile.Services.Remote
{
    public class BraintreeBookPurchaseService : IBraintreeBookPurchaseService
    {
        const string PaymentApiUrl = "ws/payment";

        readonly ISettingService settingService;
        readonly IWebRequestProvider webRequestProvider;

        public BraintreeBookPurchaseService(IWebRequestProvider webRequestPrvider, ISettingService settingService)
        {
            webRequestProvider = webRequestPrvider;
            this.settingService = settingService;
        }

        public async Task<string> GetPaymentGatewayClientTokenAsync()
        {
            string uri = UriHelper.CombineUri(settingService.BookStoreEndPoint, $"{PaymentApiUrl}/client-token");
            return await webRequestProvider.GetAsync<string>(uri).ConfigureAwait(false);
        }

        public async Task<BraintreePurchaseConfirmation> PurchaseEbookAsync(BraintreePurchaseRequest purchaseRequestData)
        {
            // The request is posted as given, and the confirmation is returned without inspection,
            // leaving IsSuccess and MessageCode to the caller.
            string uri = UriHelper.CombineUri(settingService.BookStoreEndPoint, $"{PaymentApiUrl}/pay");

            return await webRequestProvider.PostAsync<BraintreePurchaseRequest, BraintreePurchaseConfirmation>
                (uri, purchaseRequestData).ConfigureAwait(false);
        }
    }
}
