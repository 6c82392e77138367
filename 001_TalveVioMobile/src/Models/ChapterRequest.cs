namespace TalveVio.Mobile.Models
{
    /// <summary>
    /// A link inside a book to another section, such as "text/Ch03.xhtml#s2".
    /// </summary>
    public class ChapterRequest
    {
        public string Chapter { get; set; }
    }
}
