/*
 * Declares the two payment calls for an e-book purchase: fetch a client token for the payment
 * gateway, then submit the purchase request and receive a confirmation.
 */
using System.Threading.Tasks;

namespace TalveVio.Mobile.Services.Remote
{
    public interface IBraintreeBookPurchaseService
    {
        Task<string> GetPaymentGatewayClientTokenAsync();

        Task<BraintreePurchaseConfirmation> PurchaseEbookAsync(BraintreePurchaseRequest purchaseRequestData);
    }
}
