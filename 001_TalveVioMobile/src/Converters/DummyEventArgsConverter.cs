using System;
using System.Globalization;
using Xamarin.Forms;

namespace TalveVio.Mobile.Converters
{
    /// <summary>
    /// Drops an event's arguments, so an event-to-command behaviour runs its command with null.
    /// </summary>
    public class DummyEventArgsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
