namespace TalveVio.Mobile.Models
{
    /// <summary>
    /// How many copies of one of the signed-in author's books were sold.
    /// </summary>
    public class SalesReport
    {
        public string BookId { get; set; }

        public int SalesCount { get; set; }
    }
}
