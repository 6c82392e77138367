/*
 * Combines several bound values into one flag that is true only when every value is the boolean
 * true, so one view can depend on many conditions at once. Converting back is not supported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TalveVio.Mobile.Converters
{
    /// <summary>
    /// True when every bound value is true.
    /// </summary>
    public class AllTrueMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // An empty or missing list gives false, not the true an empty "all" check would give.
            if (values == null || values.Length == 0)
            {
                return false;
            }
            foreach (var value in values)
            {
                // A null, a non-bool or a false each fail the check, so [true, null] gives false.
                if (!(value is bool flag && flag))
                {
                    return false;
                }
            }
            return true;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
