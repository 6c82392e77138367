// Stand-in for Xamarin.CommunityToolkit.Converters.InvertedBoolConverter (not the real library):
// true becomes false and back; anything other than a bool is refused.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Converters
{
    public class InvertedBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Invert(value);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Invert(value);

        private static object Invert(object value)
        {
            if (value is bool flag)
            {
                return !flag;
            }
            throw new ArgumentException("Value is not a valid boolean.", nameof(value));
        }
    }
}
