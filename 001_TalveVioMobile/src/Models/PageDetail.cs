namespace TalveVio.Mobile.Models
{
    /// <summary>
    /// The page the reader shows.
    /// </summary>
    public class PageDetail
    {
        public int CurrentPage { get; set; }

        public int TotalPages { get; set; }

        public int Position { get; set; }
    }
}
