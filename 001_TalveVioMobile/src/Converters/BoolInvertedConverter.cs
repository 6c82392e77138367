using System;
using System.Globalization;
using Xamarin.Forms;

namespace TalveVio.Mobile.Converters
{
    /// <summary>
    /// Turns true into false and false (or no value) into true, in both directions.
    /// </summary>
    public class BoolInvertedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool flag && flag);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool flag && flag);
        }
    }
}
