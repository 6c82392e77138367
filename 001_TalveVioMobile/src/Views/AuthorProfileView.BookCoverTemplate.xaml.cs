/*
 * Builds the item template for book covers shown in a CollectionView, with a blurred copy of the
 * cover behind the fitted cover and a corner badge whose icon depends on the item's Type. Tapping
 * the cover runs OpenEBookCommand from the CollectionView's own BindingContext and passes the
 * tapped item. FindStaticResource supplies icons and colours, checking the page's resources before
 * the application's.
 */
using System;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
    public partial class AuthorProfileView : ContentPage
    {
        private DataTemplate CreateBookCoverTemplate()
        {
            // The factory runs for each realized item, so every item gets its own view tree, with
            // the item as BindingContext.
            return new DataTemplate(() =>
            {
                var backgroundImage = new CachedImage
                {
                    Aspect = Aspect.AspectFill,
                    DownsampleToViewSize = true,
                    Opacity = 1
                };
                // The binding is OneTime, so a later change to CoverImageFileUri leaves the
                // blurred background stale while the cover image below still updates.
                backgroundImage.SetBinding(CachedImage.SourceProperty, "CoverImageFileUri", BindingMode.OneTime);
                backgroundImage.Transformations.Add(new BlurredTransformation { Radius = 25 });

                var openTap = new TapGestureRecognizer();
                // FindAncestor walks up to the CollectionView, so the command comes from the
                // page-level context rather than from the item.
                openTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.OpenEBookCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(CollectionView))));
                // "." binds the item itself as the command parameter.
                openTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

                // The idiom sizes are 100x160 on phone and 150x240 on tablet; since the grid is
                // centred, this image sets the cover's footprint.
                var coverImage = new CachedImage
                {
                    Aspect = Aspect.AspectFit,
                    DownsampleToViewSize = false,
                    HeightRequest = new OnIdiom<double> { Phone = 160, Tablet = 240 },
                    VerticalOptions = LayoutOptions.Fill,
                    WidthRequest = new OnIdiom<double> { Phone = 100, Tablet = 150 }
                };
                coverImage.SetBinding(CachedImage.SourceProperty, "CoverImageFileUri");
                coverImage.GestureRecognizers.Add(openTap);

                // A Type of "Ebook" selects IconBook and "Audio" selects IconAudioBook; any other
                // value matches neither trigger.
                var ebookTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("Type"),
                    Value = "Ebook"
                };
                ebookTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = FindStaticResource("IconBook") });

                var audioTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("Type"),
                    Value = "Audio"
                };
                audioTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = FindStaticResource("IconAudioBook") });

                var typeIconStyle = new Style(typeof(Label));
                typeIconStyle.Triggers.Add(ebookTrigger);
                typeIconStyle.Triggers.Add(audioTrigger);

                var typeIcon = new Label
                {
                    FontFamily = "Material",
                    FontSize = new OnIdiom<double> { Phone = 18, Tablet = 26 },
                    HorizontalOptions = LayoutOptions.Center,
                    Text = (string)FindStaticResource("IconBook"),
                    TextColor = (Color)FindStaticResource("PrimaryTextColor"),
                    VerticalOptions = LayoutOptions.Center,
                    Style = typeIconStyle
                };

                var typeBadge = new Frame
                {
                    Margin = new OnIdiom<Thickness> { Phone = 2, Tablet = 4 },
                    Padding = new OnIdiom<Thickness> { Phone = 2, Tablet = 4 },
                    CornerRadius = new OnIdiom<float> { Phone = 2, Tablet = 4 },
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Start,
                    Content = typeIcon
                };
                // A dynamic resource lets the badge follow runtime changes to PrimaryDarkColor,
                // whereas the text colour above is read once.
                typeBadge.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryDarkColor");

                var coverGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center
                };
                // Children with no row or column share one cell and stack in add order: blur, then
                // cover, then badge at the top-right.
                coverGrid.Children.Add(backgroundImage);
                coverGrid.Children.Add(coverImage);
                coverGrid.Children.Add(typeBadge);

                // IsClippedToBounds makes the rounded corners crop the images.
                return new Frame
                {
                    Margin = 0,
                    Padding = 0,
                    CornerRadius = new OnIdiom<float> { Phone = 4, Tablet = 8 },
                    HorizontalOptions = LayoutOptions.Center,
                    IsClippedToBounds = true,
                    VerticalOptions = LayoutOptions.Center,
                    Content = coverGrid
                };
            });
        }

        /// <summary>
        /// A key found in neither dictionary makes the application-level indexer throw.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
