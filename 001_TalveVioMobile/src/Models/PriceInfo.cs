namespace TalveVio.Mobile.Models
{
    /// <summary>
    /// A book's price in one currency.
    /// </summary>
    public class PriceInfo
    {
        public string CurrencyType { get; set; }

        public decimal Price { get; set; }

        public string PriceDisplay { get; set; }

        public decimal Tax { get; set; }
    }
}
