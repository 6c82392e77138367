namespace TalveVio.Mobile.Models
{
    /// <summary>
    /// An entry of the store's category menu.
    /// </summary>
    public class SearchOption
    {
        public string OptionGroup { get; set; }

        public string OptionTitle { get; set; }
    }
}
