/*
 * Declares one call that creates a checkout session from a checkout request.
 */
using System.Threading.Tasks;
using TalveVio.Mobile.Models;

namespace TalveVio.Mobile.Services.Remote.Payment
{
    public interface IAfroBirrCheckoutService
    {
        Task<CheckoutSession> CreateCheckoutAsync(CreateCheckoutSessionRequest request);
    }
}
