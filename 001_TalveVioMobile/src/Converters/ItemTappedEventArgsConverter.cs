using Syncfusion.ListView.XForms;
using System;
using System.Globalization;

namespace TalveVio.Mobile.Converters
{
    /// <summary>
    /// The item tapped in a Syncfusion list view, taken out of its ItemTapped event arguments.
    /// </summary>
    public class ItemTappedEventArgsConverter : Xamarin.Forms.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as ItemTappedEventArgs)?.ItemData;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
