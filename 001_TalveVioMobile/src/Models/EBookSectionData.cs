namespace TalveVio.Mobile.Models
{
    /// <summary>
    /// A section handed to the reader's web view, with the position to open it at.
    /// </summary>
    public class EBookSectionData
    {
        public string Html { get; set; }

        public bool IsLastPage { get; set; }

        public string Marker { get; set; }

        public int Position { get; set; }
    }
}
