/*
 * Bindable view that shows a CountryModel as two labels side by side. The labels are built once in
 * the constructor and never replaced. Only the Country property's change callback writes their
 * text, so the control updates solely through that bindable property.
 */
using TalveVio.Mobile.Models;
using Xamarin.Forms;

namespace TalveVio.Mobile.Views.Account
{
    /// <summary>
    /// Shows a country as its flag followed by its name; shows nothing while Country is null.
    /// </summary>
    public class CountryControl : ContentView
    {
        /// <summary>
        /// propertyChanged fires only when the new value differs from the old one, so setting the
        /// same country again leaves the labels untouched.
        /// </summary>
        public static readonly BindableProperty CountryProperty =
            BindableProperty.Create(
                nameof(Country),
                typeof(CountryModel),
                typeof(CountryControl),
                propertyChanged: OnCountryChanged);

        private readonly Label flagLabel;
        private readonly Label nameLabel;

        public CountryControl()
        {
            this.flagLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center
            };
            this.nameLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalTextAlignment = TextAlignment.Center
            };
            // A dynamic resource, so the name label restyles if LabelStyle is replaced at runtime;
            // the flag label keeps the default style.
            this.nameLabel.SetDynamicResource(StyleProperty, "LabelStyle");
            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { this.flagLabel, this.nameLabel }
            };
        }

        public CountryModel Country
        {
            get { return (CountryModel)GetValue(CountryProperty); }
            set { SetValue(CountryProperty, value); }
        }

        /// <summary>
        /// It has to be static for BindableProperty.Create and reaches the instance by casting
        /// bindable. That cast holds because the property is registered on this type.
        /// </summary>
        private static void OnCountryChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (CountryControl)bindable;
            // "as" turns null or any non-CountryModel value into null, and the null-conditionals
            // below then clear both labels.
            var country = newValue as CountryModel;
            control.flagLabel.Text = country?.FlagEmoji;
            control.nameLabel.Text = country?.Name;
        }
    }
}
