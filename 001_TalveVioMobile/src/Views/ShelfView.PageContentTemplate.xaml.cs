/*
 * Builds the page-content template as a ContentPresenter with its own name scope, styled by a
 * resource found first in the parent elements' dictionaries, then in the application's.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TalveVio.Mobile.Views {
	public partial class ShelfView : Xamarin.Forms.ContentPage {
		private sealed partial class PageContentTemplate {
			/// <summary>
			/// Searched in array order, so the first element holding the key wins; null skips
			/// straight to application resources.
			/// </summary>
			internal object[] parentValues;

			internal object LoadDataTemplate ()
			{
				var presenter = new Xamarin.Forms.ContentPresenter ();
				// Gives the presenter its own name scope, separate from the page's.
				NameScope.SetNameScope (presenter, new NameScope ());
				presenter.Style = (Style)FindResource ("PageContentStyle");
				return presenter;
			}

			object FindResource (string key)
			{
				if (parentValues != null) {
					foreach (var parent in parentValues) {
						if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue (key, out var value))
							return value;
					}
				}
				var appResources = Application.Current?.Resources;
				if (appResources != null && appResources.TryGetValue (key, out var appValue))
					return appValue;
				// An absent key fails loudly here rather than leaving the style null.
				throw new KeyNotFoundException ("StaticResource not found for key " + key);
			}
		}
	}
}
