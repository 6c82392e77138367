/*
 * Declares payment calls that take an auth token: create a client token, and complete a
 * transaction from a payment request.
 */
using System.Threading.Tasks;

namespace TalveVio.Mobile.Services.Remote
{
    internal interface IBraintreePaymentService
    {
        Task<BraintreePaymentResponse> CompleteTransactionPayment(BraintreePaymentRequest request, string authToken);

        Task<string> CreateClientTokenAsync(string authToken);
    }
}
