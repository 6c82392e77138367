using TalveVio.Mobile.Resx;
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace TalveVio.Mobile.Converters
{
    /// <summary>
    /// Shows a category (subject) key as the localised text of its filter_subject_* resource,
    /// matched without case, spaces or hyphens ("Non-Fiction" reads filter_subject_nonfiction). A
    /// key with no such resource is shown as it is.
    /// </summary>
    public class SearchCategoriesToStringResourcesConverter : IValueConverter
    {
        private const string ResourcePrefix = "filter_subject_";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string key) || string.IsNullOrWhiteSpace(key))
            {
                return value;
            }
            var name = ResourcePrefix + new string(key.Where(char.IsLetterOrDigit).ToArray()).ToLowerInvariant();
            var text = AppResources.ResourceManager.GetString(name, AppResources.Culture);
            return string.IsNullOrEmpty(text) ? key : text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
