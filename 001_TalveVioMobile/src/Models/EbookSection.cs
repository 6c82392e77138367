namespace TalveVio.Mobile.Models
{
    /// <summary>
    /// Where one section starts in the book's character count, and how long it is.
    /// </summary>
    public class EbookSection
    {
        public string ContentId { get; set; }

        public int CharacterCountStart { get; set; }

        public int CharacterCountLength { get; set; }
    }
}
