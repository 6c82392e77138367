/*
 * Builds in code the visual tree for the audiobook player's control template: a title bar grid
 * stacked above a ContentPresenter that shows the page's own content. Each binding uses
 * RelativeBindingSource.TemplatedParent, so it reads the go-back command, current book title and
 * playing and buffering flags from the templated page's BindingContext. Resource looks styles,
 * glyphs and colors up in the application resources by key, and OnIdiom picks phone or tablet
 * sizes. The two animation views are registered by name in a NameScope attached to the root
 * layout.
 */
using TalveVio.Mobile.Core.Effects;
using Lottie.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TalveVio.Mobile.Views
{
	public partial class AudioBookPlayerView : ContentPage
	{
		private sealed partial class PlayerTemplateLoader
		{
			internal object LoadDataTemplate()
			{
				// Zero spacing keeps the title bar and content flush, and FillAndExpand lets the
				// stack take the page's full height.
				var layout = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.FillAndExpand };
				var nameScope = new NameScope();
				NameScope.SetNameScope(layout, nameScope);
				// The Star middle column gives the title all the width left between the Auto-sized
				// back button and animation columns.
				var grid = new Grid
				{
					ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition { Width = GridLength.Star }, new ColumnDefinition { Width = GridLength.Auto } }
				};
				// Only the top inset goes on the title bar; the bottom inset is applied to the
				// content presenter further down.
				grid.SetValue(SafeAreaInsetEffect.InsetsProperty, SafeAreaInsets.Top);
				grid.Style = (Style)Resource("AudioPlayerTitleViewStyle");
				var returnButton = new ImageButton
				{
					BackgroundColor = Color.Transparent,
				};
				Grid.SetColumn(returnButton, 0);
				// Binding through the templated parent reaches the page's view model rather than
				// the template's own context.
				returnButton.SetBinding(ImageButton.CommandProperty, new Binding("BindingContext.GoBackCommand", source: RelativeBindingSource.TemplatedParent));
				returnButton.Style = (Style)Resource("ToolbarButtonStyle");
				var returnImageBtn = new FontImageSource
				{
					FontFamily = "Material",
					Glyph = (string)Resource("IconNavBack"),
					Size = (double)OnIdiom(FontImageSource.SizeProperty, 32d, 38d),
					Color = (Color)Resource("NavButtonColorDarkTheme")
				};
				returnButton.Source = returnImageBtn;
				grid.Children.Add(returnButton);
				var headerLabel = new Label
				{
					Style = (Style)Resource("HeaderLabelStyle")
				};
				Grid.SetColumn(headerLabel, 1);
				headerLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.CurrentAudioBook.Title", source: RelativeBindingSource.TemplatedParent));
				headerLabel.TextColor = (Color)Resource("LabelColorDarkTheme");
				grid.Children.Add(headerLabel);
				var playItems = new Grid
				{
					Padding = (Thickness)OnIdiom(Xamarin.Forms.Layout.PaddingProperty, new Thickness(4, 0), new Thickness(8, 0)),
					WidthRequest = (double)OnIdiom(VisualElement.WidthRequestProperty, 80d, 128d)
				};
				Grid.SetColumn(playItems, 2);
				var playBtn = new AnimationView
				{
					Margin = (Thickness)OnIdiom(View.MarginProperty, new Thickness(4), new Thickness(8)),
					Animation = "audio_play.json",
					AnimationSource = AnimationSource.AssetOrBundle,
					AutoPlay = true,
					CacheComposition = true,
					FallbackResource = "book_open.gif",
					HeightRequest = (double)OnIdiom(VisualElement.HeightRequestProperty, 44d, 56d),
					HorizontalOptions = LayoutOptions.End,
					InputTransparent = true,
					StyleId = "audioplay_animation",
					Opacity = 1.0,
					RepeatCount = 100,
					RepeatMode = RepeatMode.Reverse,
					VerticalOptions = LayoutOptions.Center,
					WidthRequest = (double)OnIdiom(VisualElement.WidthRequestProperty, 44d, 56d)
				};
				Grid.SetColumn(playBtn, 1);
				// Both IsEnabled and IsVisible follow the same flag, and InputTransparent lets
				// taps pass through the animation.
				playBtn.SetBinding(VisualElement.IsEnabledProperty, new Binding("BindingContext.IsPlayingAudio", source: RelativeBindingSource.TemplatedParent));
				playBtn.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsPlayingAudio", source: RelativeBindingSource.TemplatedParent));
				((INameScope)nameScope).RegisterName("audioplay_animation", playBtn);
				var bufferBtn = new AnimationView
				{
					Margin = (Thickness)OnIdiom(View.MarginProperty, new Thickness(4), new Thickness(8)),
					Animation = "audio_buffer.json",
					AnimationSource = AnimationSource.AssetOrBundle,
					AutoPlay = true,
					CacheComposition = true,
					FallbackResource = "book_open.gif",
					HeightRequest = (double)OnIdiom(VisualElement.HeightRequestProperty, 44d, 56d),
					HorizontalOptions = LayoutOptions.End,
					InputTransparent = true,
					StyleId = "audiobuffer_animation",
					Opacity = 1.0,
					RepeatCount = 100,
					RepeatMode = RepeatMode.Reverse,
					VerticalOptions = LayoutOptions.Center,
					WidthRequest = (double)OnIdiom(VisualElement.WidthRequestProperty, 44d, 56d),
				};
				// Both animations share one cell, so if both flags are true they draw over each
				// other.
				Grid.SetColumn(bufferBtn, 1);
				bufferBtn.SetBinding(VisualElement.IsEnabledProperty, new Binding("BindingContext.IsBufferingAudio", source: RelativeBindingSource.TemplatedParent));
				bufferBtn.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsBufferingAudio", source: RelativeBindingSource.TemplatedParent));
				((INameScope)nameScope).RegisterName("audiobuffer_animation", bufferBtn);
				playItems.Children.Add(playBtn);
				playItems.Children.Add(bufferBtn);
				grid.Children.Add(playItems);
				layout.Children.Add(grid);
				// The presenter is where the page's own Content appears beneath the title bar.
				var content = new ContentPresenter();
				content.SetValue(SafeAreaInsetEffect.InsetsProperty, SafeAreaInsets.Bottom);
				content.Style = (Style)Resource("AudioPlayerContentStyle");
				layout.Children.Add(content);
				return layout;
			}

			/// <summary>
			/// The resource dictionary indexer throws for an unknown key, and each caller's cast
			/// needs the stored value to be of that type.
			/// </summary>
			private static object Resource(string key)
			{
				return Application.Current.Resources[key];
			}

			/// <summary>
			/// The property is used only for its default, returned on idioms other than Phone and
			/// Tablet; for example a desktop idiom gets WidthRequestProperty's default of -1
			/// instead of 80 or 128.
			/// </summary>
			private static object OnIdiom(BindableProperty property, object phone, object tablet)
			{
				switch (Device.Idiom)
				{
					case TargetIdiom.Phone:
						return phone;
					case TargetIdiom.Tablet:
						return tablet;
					default:
						return property.DefaultValue;
				}
			}
		}
	}
}
