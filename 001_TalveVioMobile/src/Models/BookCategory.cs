namespace TalveVio.Mobile.Models
{
    /// <summary>
    /// A subject shown as a category.
    /// </summary>
    public class BookCategory
    {
        public string Key { get; set; }

        public string DisplayText { get; set; }
    }
}
