using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace TalveVio.Mobile.Converters
{
    /// <summary>
    /// The first message of a collection of validation errors, or null when there is none.
    /// </summary>
    public class FirstErrorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IEnumerable errors && !(value is string))
            {
                foreach (var error in errors)
                {
                    return error?.ToString();
                }
                return null;
            }
            return value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
