/*
 * The JSON result of a purchase POST; its error handler makes Newtonsoft.Json skip any member it
 * cannot read, leaving that property at its default, such as IsSuccess false.
 */
namespace TalveVio.Mobile.Services.Remote
{
    public class BraintreePurchaseConfirmation
    {
        [Newtonsoft.Json.JsonProperty("isSuccess")]
        public bool IsSuccess { get; set; }

        [Newtonsoft.Json.JsonProperty("messageCode")]
        public string MessageCode { get; set; }

        [Newtonsoft.Json.JsonProperty("transactionId")]
        public string TransactionId { get; set; }

        [Newtonsoft.Json.Serialization.OnError]
        internal void OnError(
           System.Runtime.Serialization.StreamingContext context,
           Newtonsoft.Json.Serialization.ErrorContext errorContext)
        {
            // All we need to do here is set Handled. Without this, the deserializer throws.
            errorContext.Handled = true;
        }

    }
}
