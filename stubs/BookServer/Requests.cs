// Stand-in for the app's REST API and blob storage (not the real backend): the request bodies the
// app's services send, by their JSON names (read case-insensitively).
namespace BookServer
{
    public record LoginBody(string Email, string Password);

    public record RefreshBody(string ClientIp, string DeviceId, string ExpiredAccessToken, string RefreshToken);

    public record PasswordChangeBody(string NewPassword, string OldPassword);

    public record SignUpBody(string Email, string FullName, string Password);

    public record PhoneBody(string PhoneNumber);

    public record PhoneCodeBody(string PhoneNumber, string Code);

    public record UserProfileBody(string FullName, string Email, string PhoneNumber, string Country, string Currency, string Language, bool CanModifyCurrency);

    public record DeletionBody(string UserName, string Code);

    public record SearchBody(string Subject, string Audience, string FormatType, string Language, string Key);

    public record ReadingProgressBody(string BookId, string Chapter, int Position, string Status, DateTime LastSync);

    public record RatingBody(Guid BookId, int Rating, string Review);

    public record CheckoutBody(string BookId, string CurrencyType);

    public record PaymentBody(decimal Amount, string BookId, string DeviceData, string PaymentMethodNonce, string PaymentType);
}
