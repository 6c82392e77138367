using System;
using System.Globalization;
using Xamarin.Forms;

namespace TalveVio.Mobile.Converters
{
    /// <summary>
    /// Visibility for a text: true when it is not empty, false (collapsed) when it is empty or null.
    /// </summary>
    public class EmptyStringToCollapsedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrEmpty(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
