/*
 * Adds two bindable properties to the page and a factory for an author-name template. Each
 * templated label binds its text to the item's FullName. When tapped, it runs
 * OpenAuthorProfileCommand from the BindingContext of the nearest StackLayout ancestor, passing
 * the item. Its style comes from FindResource, which checks page resources before application
 * resources.
 */
using TalveVio.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
    public partial class BookDetailView : ContentPage
    {
        // Bindable Properties

        public static readonly BindableProperty AuthorsProperty =
             BindableProperty.Create(nameof(Authors), typeof(PersonViewModel), typeof(BookDetailView), null);

        /// <summary>
        /// The default is written as 100.0 because BindableProperty.Create requires the default
        /// value to match the declared double type.
        /// </summary>
        public static readonly BindableProperty LabelWidthProperty =
             BindableProperty.Create(nameof(LabelWidth), typeof(double), typeof(BookDetailView), 100.0);

        // Property Accessors
        public PersonViewModel Authors
        {
            get => (PersonViewModel)GetValue(AuthorsProperty);
            set => SetValue(AuthorsProperty, value);
        }
        public double LabelWidth
        {
            get => (double)GetValue(LabelWidthProperty);
            set => SetValue(LabelWidthProperty, value);
        }

        // Author name template: an underlined label that opens the author's profile when tapped
        private DataTemplate CreateAuthorTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    Padding = Device.Idiom == TargetIdiom.Tablet
                        ? new Thickness(8)
                        : Device.Idiom == TargetIdiom.Phone ? new Thickness(4) : default(Thickness),
                    LineBreakMode = LineBreakMode.WordWrap,
                    Style = FindResource("bookDetailLabelStyle") as Style,
                    TextDecorations = TextDecorations.Underline,
                    VerticalTextAlignment = TextAlignment.Center
                };
                label.SetBinding(Label.TextProperty, nameof(PersonViewModel.FullName));

                var tapGesture = new TapGestureRecognizer();
                // Inside the template the BindingContext is the item, not the page's view model,
                // so the command is read from the first StackLayout above the label.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.OpenAuthorProfileCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(StackLayout))));
                // Binding to "." hands the whole templated item to the command as its parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                label.GestureRecognizers.Add(tapGesture);

                return label;
            });
        }

        private object FindResource(string key)
        {
            // When neither dictionary holds the key, null is returned and the label's Style is
            // left unset.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
