namespace TalveVio.Mobile.Models
{
    /// <summary>
    /// Body of a category or keyword search; unset filters are left null.
    /// </summary>
    public class SearchRequest
    {
        public string Subject { get; set; }

        public string Audience { get; set; }

        public string FormatType { get; set; }

        public string Language { get; set; }

        public string Key { get; set; }
    }
}
