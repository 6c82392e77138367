/*
 * Builds the home page's frame in code: a title bar with a welcome header, the signed-in user's
 * name and a menu button, above a presenter that shows the page content. The constructor installs
 * that control template and then gives each list its item template. Elements in the template bind
 * through the templated parent's binding context, so the page's view model supplies the login
 * state, the name and the settings command. Styles, icons and colours come from FindResource,
 * which looks in page resources first and then in application resources.
 */
using TalveVio.Mobile.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomeView : ContentPage
	{
		public HomeView()
		{
			ControlTemplate = new ControlTemplate(CreatePageTemplate);
			InitializeComponent();
			// The item templates are named elements from the XAML, so their fields exist only
			// after InitializeComponent has run.
			newArrivalsList.ItemTemplate = newArrivalsItemTemplate;
			freeBooksList.ItemTemplate = freeBooksItemTemplate;
			kidsBooksList.ItemTemplate = kidsBooksItemTemplate;
			topAuthorsList.ItemTemplate = authorItemTemplate;
		}

		private View CreatePageTemplate()
		{
			var root = new StackLayout
			{
				Spacing = 0d,
				VerticalOptions = LayoutOptions.Fill
			};

			var titleGrid = new Grid();
			// The auto header column sits at 0, the star column takes the remaining width, and the
			// auto menu button sits at column 2.
			titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			titleGrid.Style = (Style)FindResource("DefaultTitleViewStyle");

			var headerStack = new StackLayout
			{
				Padding = new OnIdiom<Thickness> { Phone = new Thickness(10, 0), Tablet = new Thickness(20, 0) },
				HorizontalOptions = LayoutOptions.Start,
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			Grid.SetColumn(headerStack, 0);

			var welcomeLabel = new Label
			{
				Style = (Style)FindResource("BigHeaderLabelStyle"),
				Text = AppResources.home_welcome_label,
				VerticalOptions = LayoutOptions.Start
			};
			headerStack.Children.Add(welcomeLabel);

			var userNameLabel = new Label();
			// The paths start with BindingContext because the source is the templated page, not
			// the label's own context, so the label is hidden while IsUserLoggedIn is false.
			userNameLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsUserLoggedIn", source: RelativeBindingSource.TemplatedParent));
			userNameLabel.Style = (Style)FindResource("MediumLabelStyle");
			userNameLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.CurrentUserFullName", source: RelativeBindingSource.TemplatedParent));
			headerStack.Children.Add(userNameLabel);

			titleGrid.Children.Add(headerStack);

			var settingsButton = new ImageButton();
			Grid.SetColumn(settingsButton, 2);
			settingsButton.SetBinding(ImageButton.CommandProperty, new Binding("BindingContext.OpenSettingCommand", source: RelativeBindingSource.TemplatedParent));
			settingsButton.Style = (Style)FindResource("ToolbarButtonStyle");

			var menuIcon = new FontImageSource
			{
				FontFamily = "Material",
				Glyph = (string)FindResource("IconMenu"),
				Size = new OnIdiom<double> { Phone = 78, Tablet = 78 }
			};
			// The icon colour switches with the app's light or dark theme.
			menuIcon.SetOnAppTheme(FontImageSource.ColorProperty, FindResource("NavButtonColorLightTheme"), FindResource("NavButtonColorDarkTheme"));
			settingsButton.Source = menuIcon;

			titleGrid.Children.Add(settingsButton);
			root.Children.Add(titleGrid);

			var contentPresenter = new ContentPresenter
			{
				Style = (Style)FindResource("PageContentStyle")
			};
			root.Children.Add(contentPresenter);

			return root;
		}

		private object FindResource(string key)
		{
			// Page resources win, and a key found in neither dictionary makes the application
			// indexer throw rather than return null.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			return Application.Current.Resources[key];
		}
	}
}
