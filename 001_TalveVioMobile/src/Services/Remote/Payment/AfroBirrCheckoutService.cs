/*
 * Posts a checkout request as JSON to the configured checkout endpoint and returns the session the
 * server sends back. A failed request surfaces as whatever the injected IWebRequestProvider
 * throws, and nothing is retried or caught here.
 */
using System.Threading.Tasks;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Utilities;

namespace TalveVio.Mobile.Services.Remote.Payment
{
    /// <summary>
    /// Birr payments through Telebirr: the server opens an order that the Telebirr app then pays.
    /// </summary>
    public class AfroBirrCheckoutService : IAfroBirrCheckoutService
    {
        private const string AfroBirrCheckoutApiUrl = "ws/checkout/afrobirr";

        private readonly ISettingService settingService;
        private readonly IWebRequestProvider webRequestProvider;

        public AfroBirrCheckoutService(ISettingService settingService, IWebRequestProvider webRequestProvider)
        {
            this.settingService = settingService;
            this.webRequestProvider = webRequestProvider;
        }

        public async Task<CheckoutSession> CreateCheckoutAsync(CreateCheckoutSessionRequest request)
        {
            // The relative path is joined to settingService.CheckoutEndPoint, which is read on
            // every call, so a changed setting takes effect on the next checkout.
            var uri = UriHelper.CombineUri(settingService.CheckoutEndPoint, AfroBirrCheckoutApiUrl);

            // ConfigureAwait(false) lets the continuation run off the UI thread. Callers that
            // update bindable state must switch back themselves.
            return await webRequestProvider.PostAsync<CreateCheckoutSessionRequest, CheckoutSession>(uri, request).ConfigureAwait(false);
        }
    }
}
