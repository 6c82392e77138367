/*
 * Builds the book store page's templates in code: a control template whose ContentPresenter takes
 * a style from resources, a loading spinner tied to the view model's loading flag, and list cells
 * that host a book item view, with the spinner's size depending on the device idiom.
 */
using Xamarin.Forms;
using Lottie.Forms;
using TalveVio.Mobile.ViewModels;
using TalveVio.Mobile.Views.Templates;

namespace TalveVio.Mobile.Views
{
	public partial class BookStoreView : ContentPage
	{
		private ControlTemplate CreatePageContentTemplate()
		{
			return new ControlTemplate(() =>
			{
				ContentPresenter contentPresenter = new ContentPresenter();
				// The style is looked up each time the template is instantiated.
				contentPresenter.Style = FindStyle("PageContentStyle");
				return contentPresenter;
			});
		}

		private static DataTemplate CreateLoadingAllBooksTemplate()
		{
			return new DataTemplate(() =>
			{
				AnimationView animationView = new AnimationView();
				// Binding both IsEnabled and IsVisible to the same flag hides and disables the
				// animation whenever loading is false.
				animationView.SetBinding(VisualElement.IsEnabledProperty, nameof(BookStoreViewModel.IsLoadingAllBooks));
				animationView.SetBinding(VisualElement.IsVisibleProperty, nameof(BookStoreViewModel.IsLoadingAllBooks));
				animationView.SetOnAppTheme(AnimationView.AnimationProperty, "spinner_light.json", "spinner_dark.json");
				animationView.HeightRequest = GetSpinnerSize(VisualElement.HeightRequestProperty);
				animationView.WidthRequest = GetSpinnerSize(VisualElement.WidthRequestProperty);
				return animationView;
			});
		}

		private static DataTemplate CreateBookItemTemplate()
		{
			return new DataTemplate(() =>
			{
				BookStoreItemTemplate bookStoreItemTemplate = new BookStoreItemTemplate();
				ViewCell viewCell = new ViewCell();
				// The item view is wrapped in a ViewCell so the template returns a cell rather
				// than a bare view.
				viewCell.View = bookStoreItemTemplate;
				return viewCell;
			});
		}

		private static double GetSpinnerSize(BindableProperty property)
		{
			// For example, a phone gets 50 and a tablet 75 for both height and width.
			switch (Device.Idiom)
			{
				case TargetIdiom.Phone:
					return 50;
				case TargetIdiom.Tablet:
					return 75;
				default:
					return (double)property.DefaultValue;
			}
		}

		private Style FindStyle(string key)
		{
			// Page-level resources are checked first, so a page style overrides an
			// application-wide style with the same key.
			if (Resources != null && Resources.TryGetValue(key, out object value))
			{
				return (Style)value;
			}
			return (Style)Application.Current.Resources[key];
		}
	}
}
