// Stand-in for the app's REST API and blob storage (not the real backend): the reply shapes of the
// app's models and remote DTOs (TalveVio.Mobile.Models, Services/Remote).
namespace BookServer
{
    public record LogInReply(string AccessToken, string RefreshToken, string FullName, bool Succeeded, bool IsLockedOut, string Message);

    public record TokenReply(string AccessToken, string RefreshToken);

    public record MessageReply(string Message);

    public record PasswordChangeReply(bool Succeeded, string Error);

    public record PersonReply(string Id, string FirstName, string LastName);

    public record PriceReply(string CurrencyType, decimal Price, string PriceDisplay);

    public record AuthorProfileReply(string Id, string FirstName, string LastName, string ProfilePictureUrl, string Biography, List<BookInfoReply> BooksByAuthor);

    public record SalesReportReply(string BookId, int SalesCount);

    public record SearchOptionsReply(List<string> Subjects, List<string> FormatTypes, List<string> Languages);

    public record ConfigEntry(string Key, string Value);

    public record ReviewReply(DateTime CreatedDate, int Rating, string Review);

    public record RatingsReply(string BookId, List<ReviewReply> Ratings);

    public record SectionMetaReply(int StartLength, string FilePath, int Length);

    public record NavigationReply(string Title, string FilePath, string Anchor, bool IsLinkItem, List<NavigationReply> NestedItems);

    public record EbookMetaReply(string Title, string Author, List<string> Authors, string CoverImage, bool HasToc, int BookLength,
        List<SectionMetaReply> SectionMetas, List<NavigationReply> NavigationItems, Dictionary<string, string> StyleSheets, Dictionary<string, string> Fonts);

    public record SectionContentReply(string FilePath, string HtmlContent);

    public record SampleContentReply(string FilePath, string HtmlContent, int Length, int StartLength);

    public record EbookSampleReply(List<SampleContentReply> Contents, EbookMetaReply Meta);

    public record AudioSampleReply(string BookId, string BookType, string FileCloudUri, string HlsStreamingUri, string DashStreamingUri, string SmoothStreamingUri);

    public record PaymentReply(bool IsSuccess, string MessageCode, string TransactionId);

    public record CheckoutReply(string SessionId, string Url, string Status);

    /// <summary>
    /// An entry of a shelf audiobook's contentMetaJson, in the app's AudioBookChapter names.
    /// </summary>
    public record ChapterMeta(string Title, TimeSpan StartTime, TimeSpan EndTime);
}
