namespace TalveVio.Mobile.Models
{
    /// <summary>
    /// The page the reader's web view turned to.
    /// </summary>
    public class PageChange
    {
        public int CurrentPage { get; set; }

        public int TotalPages { get; set; }

        public int Position { get; set; }
    }
}
