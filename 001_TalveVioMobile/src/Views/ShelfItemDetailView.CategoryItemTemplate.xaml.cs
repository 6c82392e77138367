/*
 * Builds the view for one category entry on the shelf item detail page. It is a label bound to
 * DisplayText through a converter, wrapped in a transparent frame. The frame's spacing doubles on
 * tablets, and its border follows the light or dark app theme.
 */
using Prism.Behaviors;
using System;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
    public partial class ShelfItemDetailView : ContentPage
    {
		/// <summary>
		/// Builds the framed label that shows one book category.
		/// </summary>
        private object CreateCategoryView()
        {
            var label = new Label
            {
                Padding = new OnIdiom<Thickness> { Phone = new Thickness(2), Tablet = new Thickness(4) },
                Style = (Style)Application.Current.Resources["SmallLabelStyle"],
                VerticalTextAlignment = TextAlignment.Center
            };
            // With no Source set, the binding reads DisplayText from the BindingContext the label
            // inherits, and the resource converter produces the shown text.
            label.SetBinding(Label.TextProperty, new Binding
            {
                Converter = (IValueConverter)Application.Current.Resources["categoriesToStringResourcesConverter"],
                Path = "DisplayText",
            });

            var frame = new Frame
            {
                Margin = new OnIdiom<Thickness> { Phone = new Thickness(0, 4, 4, 0), Tablet = new Thickness(0, 8, 8, 0) },
                Padding = new OnIdiom<Thickness> { Phone = new Thickness(4, 0, 4, 0), Tablet = new Thickness(8, 0, 8, 0) },
                BackgroundColor = Color.Transparent
            };
            // The first color applies in the light theme and the second in the dark theme.
            frame.SetOnAppTheme(
                Frame.BorderColorProperty,
                (Color)Application.Current.Resources["PrimaryLightColor"],
                (Color)Application.Current.Resources["BackgroundDarkColor"]);
            frame.Content = label;
            return frame;
        }
    }
}
