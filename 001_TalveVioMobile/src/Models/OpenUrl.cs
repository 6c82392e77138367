namespace TalveVio.Mobile.Models
{
    /// <summary>
    /// A link inside a book to a web page.
    /// </summary>
    public class OpenUrl
    {
        public string Url { get; set; }
    }
}
