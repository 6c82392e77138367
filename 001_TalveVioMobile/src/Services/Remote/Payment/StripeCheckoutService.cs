using System.Threading.Tasks;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Utilities;

namespace TalveVio.Mobile.Services.Remote.Payment
{
    /// <summary>
    /// Card payments through a hosted Stripe checkout: the server opens a session for the book and
    /// currency, and the user pays on its page.
    /// </summary>
    public class StripeCheckoutService : ICheckoutService
    {
        private const string CheckoutApiUrl = "ws/checkout";

        private readonly ISettingService settingService;
        private readonly IWebRequestProvider webRequestProvider;

        public StripeCheckoutService(ISettingService settingService, IWebRequestProvider webRequestProvider)
        {
            this.settingService = settingService;
            this.webRequestProvider = webRequestProvider;
        }

        public async Task<CheckoutSession> CreateCheckoutSessionAsync(CreateCheckoutSessionRequest request)
        {
            var uri = UriHelper.CombineUri(settingService.CheckoutEndPoint, $"{CheckoutApiUrl}/create-session");

            return await webRequestProvider.PostAsync<CreateCheckoutSessionRequest, CheckoutSession>(uri, request).ConfigureAwait(false);
        }
    }
}
