/*
 * Scales a bound number by the converter parameter and returns a double. Both are parsed with the
 * invariant culture, so a parameter such as "0.5" reads the same in every locale.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TalveVio.Mobile.Converters
{
    /// <summary>
    /// The value times the converter parameter (1 when there is none), as a number.
    /// </summary>
    public class MultiplyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                // A null value gives 0 instead of failing the conversion.
                return 0d;
            }
            var factor = parameter == null ? 1d : System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
            return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) * factor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
