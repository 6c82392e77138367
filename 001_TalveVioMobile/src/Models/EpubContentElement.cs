namespace TalveVio.Mobile.Models
{
    /// <summary>
    /// One section of an e-book: its file path and its body HTML.
    /// </summary>
    public class EpubContentElement
    {
        public string FilePath { get; set; }

        public string HtmlContent { get; set; }
    }
}
