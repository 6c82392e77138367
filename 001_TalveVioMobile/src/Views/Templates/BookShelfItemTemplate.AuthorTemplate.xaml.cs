/*
 * Builds the template that shows each author as a word-wrapped label bound to the author's full
 * name, with padding and font size set per phone or tablet; its style is looked up by key in this
 * view's resources, then in the application's.
 */
using TalveVio.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views.Templates
{
	public partial class BookShelfItemTemplate : ContentView
	{

		private DataTemplate CreateAuthorTemplate()
		{
			return new DataTemplate(() =>
			{
				var label = new Label
				{
					Padding = new OnIdiom<Thickness> { Tablet = new Thickness(8, 4), Phone = new Thickness(4, 2) },
					BackgroundColor = Color.Transparent,
					FontFamily = "Regular",
					FontSize = new OnIdiom<double> { Phone = 10, Tablet = 16 },
					LineBreakMode = LineBreakMode.WordWrap,
					Style = FindStyle("bookDetailLabelStyle"),
					VerticalTextAlignment = TextAlignment.Center
				};
				// The binding path is relative, so each label shows the FullName of the item it is
				// given as its binding context.
				label.SetBinding(Label.TextProperty, new Binding(nameof(PersonViewModel.FullName)));
				return label;
			});
		}

		private Style FindStyle(string key)
		{
			// Local resources take priority. If the key exists locally but holds something other
			// than a Style, the method returns null rather than checking the application's
			// resources.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value as Style;
			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value as Style;
			return null;
		}
	}
}
