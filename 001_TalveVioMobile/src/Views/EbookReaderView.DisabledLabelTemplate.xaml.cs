/*
 * Builds a template that shows each bound item as a dimmed label sized per phone or tablet, taking
 * its color from the page's resources first and the application's second.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views 
{
	public partial class EbookReaderView : ContentPage
	{
		private DataTemplate CreateDisabledLabelTemplate()
		{
			// The factory runs once per created label, so the color lookup repeats for each item.
			return new DataTemplate(() =>
			{
				var label = new Label
				{
					Margin = new OnIdiom<Thickness> { Phone = new Thickness(0, 0, 2, 0), Tablet = new Thickness(0, 0, 4, 0) },
					Padding = new Thickness(4),
					FontFamily = "Regular",
					FontSize = new OnIdiom<double> { Phone = 12, Tablet = 16 },
					HorizontalOptions = LayoutOptions.Start,
					TextColor = (Color)GetResource("DisabledLabelColor"),
					VerticalTextAlignment = TextAlignment.Center
				};
				// Binding to "." shows the item itself as the text.
				label.SetBinding(Label.TextProperty, ".");
				return label;
			});
		}

		private object GetResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
			{
				return value;
			}
			return Application.Current.Resources[key];
		}
	}
}
