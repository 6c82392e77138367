/*
 * Formats a PriceInfo as its amount with two decimals in the binding culture, followed by its
 * currency. Any other value passes through unchanged.
 */
using TalveVio.Mobile.Models;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TalveVio.Mobile.Converters
{
    /// <summary>
    /// A price as its amount followed by its currency, e.g. "4.99 USD".
    /// </summary>
    public class PriceCurrencyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is PriceInfo price))
            {
                return value;
            }
            // Example: 4.5 with currency USD gives "4.50 USD" in an English culture. An empty or
            // null currency leaves a trailing space, which Trim removes.
            return $"{price.Price.ToString("0.00", culture)} {price.CurrencyType}".Trim();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
