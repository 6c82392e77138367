/*
 * Builds the category list item view in code: a padded label whose text is the item's OptionTitle
 * passed through a converter, styled from a shared label style, and tappable to run a command on
 * the enclosing CollectionView's binding context. FindResource searches parentValues and then
 * application resources, so parentValues must be set before LoadDataTemplate to reach page-level
 * resources.
 */
using TalveVio.Mobile.Models;
using TalveVio.Mobile.ViewModels;
using Xamarin.Forms;

namespace TalveVio.Mobile.Views
{
    public partial class BookStoreView : ContentPage
    {
        private sealed partial class CategoryItemTemplate
        {
            /// <summary>
            /// Searched in array order, so the first element holding a key wins; when null, only
            /// application resources are consulted.
            /// </summary>
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                var optionLabel = new Label
                {
                    Padding = new Thickness(40, 2)
                };

                optionLabel.SetBinding(Label.TextProperty,
                    new Binding(nameof(SearchOption.OptionTitle),
                        converter: (IValueConverter)FindResource("searchCategoryConverter")));

                var labelStyle = new Style(typeof(Label))
                {
                    BasedOn = (Style)FindResource("LabelStyle")
                };
                // These setters override whatever the base style sets for background, margin and
                // alignment.
                labelStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
                labelStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 2) });
                labelStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start });
                optionLabel.Style = labelStyle;

                var tapGesture = new TapGestureRecognizer();
                // The path is resolved against the ancestor CollectionView, so the command comes
                // from the list's view model rather than the item's, and the item's OptionTitle is
                // passed as its parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.OpenFilteredBookStoreCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(CollectionView))));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty,
                    new Binding(nameof(SearchOption.OptionTitle)));
                optionLabel.GestureRecognizers.Add(tapGesture);

                return optionLabel;
            }

            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        // Entries that are not VisualElements are skipped.
                        if (parent is VisualElement element
                            && element.Resources != null
                            && element.Resources.TryGetValue(key, out var value))
                        {
                            return value;
                        }
                    }
                }

                var appResources = Application.Current?.Resources;
                if (appResources != null && appResources.TryGetValue(key, out var appValue))
                {
                    return appValue;
                }

                // Casting this null at the call sites yields no converter or no base style, rather
                // than an exception.
                return null;
            }
        }
    }
}
