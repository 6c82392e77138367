/*
 * Builds the data template that shows each author as an underlined, word-wrapped label bound to
 * FullName. Tapping a label runs OpenAuthorProfileCommand from the nearest ancestor StackLayout's
 * binding context and passes the author item itself. Padding depends on the device idiom, and the
 * label style is looked up in the page's resources first, then the application's.
 */
using TalveVio.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
    public partial class ShelfItemDetailView : ContentPage
    {
        private DataTemplate CreateAuthorItemTemplate()
        {
            // The factory runs once for each rendered item, so every author gets its own label and
            // gesture recognizer.
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    Padding = GetAuthorLabelPadding(),
                    LineBreakMode = LineBreakMode.WordWrap,
                    Style = FindStyle("bookDetailLabelStyle"),
                    TextDecorations = TextDecorations.Underline,
                    VerticalTextAlignment = TextAlignment.Center
                };
                label.SetBinding(Label.TextProperty, nameof(PersonViewModel.FullName));

                var tapGesture = new TapGestureRecognizer();
                // The command belongs to the view model of an enclosing StackLayout rather than to
                // the item, so the binding climbs to that ancestor and reads its BindingContext.
                tapGesture.SetBinding(
                    TapGestureRecognizer.CommandProperty,
                    new Binding(
                        "BindingContext.OpenAuthorProfileCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(StackLayout))));
                // "." binds the parameter to the item's own binding context, the author.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                label.GestureRecognizers.Add(tapGesture);

                return label;
            });
        }

        private static Thickness GetAuthorLabelPadding()
        {
            switch (Device.Idiom)
            {
                case TargetIdiom.Tablet:
                    return new Thickness(8);
                case TargetIdiom.Phone:
                    return new Thickness(4);
                default:
                    // Any other idiom, such as Desktop or TV, gets zero padding.
                    return default(Thickness);
            }
        }

        private Style FindStyle(string key)
        {
            // Page resources take precedence. A non-Style value under the key returns null here
            // instead of falling through to application resources.
            if (Resources != null && Resources.TryGetValue(key, out var pageValue))
            {
                return pageValue as Style;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
            {
                return appValue as Style;
            }

            // Null leaves the label with its default style.
            return null;
        }
    }
}
