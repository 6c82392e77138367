/*
 * Builds the sample e-book reader in code: a web view loading a local layout.html, a header
 * toolbar and a loading animation, layered in one root grid. Web view events become view-model
 * commands through EventToCommandBehavior. The header's visibility follows IsHeaderAndFooterOpen,
 * and the loader's follows IsLoadingEbook.
 */
using TalveVio.Mobile.Converters;
using TalveVio.Mobile.Core.Effects;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.ViewModels;
using Prism.Behaviors;
using Prism.Common;
using Prism.Mvvm;
using System.Linq;
using Xam.Plugin.WebView.Abstractions;
using Xam.Plugin.WebView.Abstractions.Enumerations;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
	public partial class SampleEBookView : ContentPage
	{
		ReaderWebView webview;
		Lottie.Forms.AnimationView AnimationView;

		void InitializeComponent()
		{
			var eventArgsConverter = new DummyEventArgsConverter();
			Resources = new ResourceDictionary
			{
				{ "invertedBoolConverter", new BoolInvertedConverter() },
				{ "ByteArrayToImage", new ByteArrayToImageSourceConverter() },
				{ "eventArgsConverter", eventArgsConverter },
				{ "HtmlStringToHtmlViewSource", new HtmlStringToHtmlWebViewConverter() },
				{ "multiplyConverter", new MultiplyConverter() }
			};

			ViewModelLocator.SetAutowireViewModel(this, true);
			this.SetOnAppTheme(BackgroundColorProperty, GetResource("ReaderBackgroundColorLightTheme"), GetResource("ReaderBackgroundColorDarkTheme"));
			NavigationPage.SetHasNavigationBar(this, false);
			Visual = VisualMarker.Material;

			// Reader area: book title above the web view
			var readerGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Star }
				}
			};
			readerGrid.SetValue(SafeAreaInsetEffect.InsetsProperty, SafeAreaInsets.All);

			webview = new ReaderWebView
			{
				Margin = ByIdiom(new Thickness(10), new Thickness(18)),
				ContentType = WebViewContentType.LocalFile,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Source = "layout.html"
			};
			webview.SizeChanged += WebView_SizeChanged;

			var nextChapterBehavior = new EventToCommandBehavior { EventName = "OnNextChapterRequest", EventArgsConverter = eventArgsConverter };
			nextChapterBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "LoadNextChapterCommand");
			webview.Behaviors.Add(nextChapterBehavior);

			var prevChapterBehavior = new EventToCommandBehavior { EventName = "OnPrevChapterRequest", EventArgsConverter = eventArgsConverter };
			prevChapterBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "LoadPrevChapterCommand");
			webview.Behaviors.Add(prevChapterBehavior);

			var quickPanelBehavior = new EventToCommandBehavior { EventName = "OnOpenQuickPanelRequest" };
			quickPanelBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "PanelToggleCommand");
			webview.Behaviors.Add(quickPanelBehavior);

			Grid.SetRow(webview, 1);
			readerGrid.Children.Add(webview);

			var titleLabel = new Label
			{
				Margin = ByIdiom(new Thickness(0, 10), new Thickness(0, 16)),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.TailTruncation,
				LineHeight = Device.RuntimePlatform == Device.Android ? 1.5 : 1,
				Opacity = 0.6,
				Style = (Style)GetResource("LargeLabelStyle"),
				VerticalOptions = LayoutOptions.Center,
				VerticalTextAlignment = TextAlignment.Center
			};
			titleLabel.SetBinding(Label.TextProperty, "CurrentEbook.Title");
			Grid.SetRow(titleLabel, 0);
			readerGrid.Children.Add(titleLabel);

			// Header with back, settings and help buttons
			var headerGrid = new Grid
			{
				Padding = new Thickness(0, 8, 0, 0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Start,
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = GridLength.Auto }
				}
			};
			headerGrid.SetValue(SafeAreaInsetEffect.InsetsProperty, SafeAreaInsets.Top);
			headerGrid.SetOnAppTheme(BackgroundColorProperty, GetResource("ReaderHeaderColorLightTheme"), GetResource("ReaderHeaderColorDarkTheme"));
			headerGrid.SetBinding(IsVisibleProperty, "IsHeaderAndFooterOpen");

			var backButton = CreateToolbarButton("IconChevronLeft");
			backButton.SetBinding(ImageButton.CommandProperty, "GoBackCommand");
			Grid.SetColumn(backButton, 0);
			headerGrid.Children.Add(backButton);

			var headerTitleLabel = new Label
			{
				Margin = ByIdiom(new Thickness(0, 2), new Thickness(0, 4)),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.TailTruncation,
				LineHeight = Device.RuntimePlatform == Device.Android ? 1.5 : 1,
				Style = (Style)GetResource("MediumLabelStyle"),
				VerticalOptions = LayoutOptions.Center,
				VerticalTextAlignment = TextAlignment.Center
			};
			headerTitleLabel.SetBinding(Label.TextProperty, "CurrentEbook.Title");
			Grid.SetColumn(headerTitleLabel, 2);
			headerGrid.Children.Add(headerTitleLabel);

			var settingsButton = CreateToolbarButton("IconFontSize");
			settingsButton.Clicked += OpenSettingButton_Clicked;
			Grid.SetColumn(settingsButton, 3);
			headerGrid.Children.Add(settingsButton);

			var helpButton = CreateToolbarButton("IconHelp");
			helpButton.Clicked += OpenHelp_Button_Clicked;
			Grid.SetColumn(helpButton, 4);
			headerGrid.Children.Add(helpButton);

			// Loading animation shown while the book opens
			AnimationView = new Lottie.Forms.AnimationView
			{
				AnimationSource = Lottie.Forms.AnimationSource.AssetOrBundle,
				AutoPlay = true,
				CacheComposition = true,
				FallbackResource = ImageSource.FromFile("book_open.gif"),
				HeightRequest = ByIdiom(140d, 220d),
				WidthRequest = ByIdiom(100d, 180d),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				RepeatCount = 100,
				RepeatMode = Lottie.Forms.RepeatMode.Restart
			};
			AnimationView.SetOnAppTheme(Lottie.Forms.AnimationView.AnimationProperty, "book_open_light.json", "book_open_dark.json");
			AnimationView.SetBinding(IsVisibleProperty, "IsLoadingEbook");

			var loadingFrame = new Frame
			{
				CornerRadius = ByIdiom(4f, 8f),
				Content = new StackLayout
				{
					Orientation = StackOrientation.Vertical,
					VerticalOptions = LayoutOptions.Center,
					Children = { AnimationView }
				}
			};
			loadingFrame.SetOnAppTheme(BackgroundColorProperty, GetResource("ReaderBackgroundColorLightTheme"), GetResource("ReaderBackgroundColorDarkTheme"));
			loadingFrame.SetBinding(IsVisibleProperty, "IsLoadingEbook");

			var rootGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill
			};
			rootGrid.SetValue(SafeAreaInsetEffect.InsetsProperty, SafeAreaInsets.Top);
			CompressedLayout.SetIsHeadless(rootGrid, true);
			rootGrid.Children.Add(readerGrid);
			rootGrid.Children.Add(headerGrid);
			rootGrid.Children.Add(loadingFrame);

			Content = rootGrid;
		}

		/// <summary>
		/// Shared by the back, settings and help buttons. The glyph text is read from app resources
		/// under glyphKey, and the icon colour follows the app theme.
		/// </summary>
		static ImageButton CreateToolbarButton(string glyphKey)
		{
			var icon = new FontImageSource
			{
				FontFamily = "Material",
				Glyph = (string)GetResource(glyphKey),
				Size = ByIdiom(30d, 38d)
			};
			icon.SetOnAppTheme(FontImageSource.ColorProperty, GetResource("NavButtonColorLightTheme"), GetResource("NavButtonColorDarkTheme"));

			return new ImageButton
			{
				Padding = new Thickness(4),
				BackgroundColor = Color.Transparent,
				Style = (Style)GetResource("ToolbarButtonStyle"),
				Source = icon
			};
		}

		static object GetResource(string key) => Application.Current.Resources[key];

		/// <summary>
		/// Every idiom that is not Tablet, including Desktop, gets the phone value.
		/// </summary>
		static T ByIdiom<T>(T phone, T tablet) => Device.Idiom == TargetIdiom.Tablet ? tablet : phone;
	}
}
