// Stand-in for Syncfusion.SfRating.XForms (not the real library). A view holding a rating of
// ItemCount items; Value (how many are rated) is two-way by default. Nothing is drawn; the device
// stand-in sets Value to rate. It runs unlicensed and says so once on the device log.
using Syncfusion.Licensing;
using Xamarin.Forms;

namespace Syncfusion.SfRating.XForms
{
    public class SfRating : View
    {
        public static readonly BindableProperty ItemCountProperty =
            BindableProperty.Create(nameof(ItemCount), typeof(int), typeof(SfRating), 5);

        public static readonly BindableProperty ItemSizeProperty =
            BindableProperty.Create(nameof(ItemSize), typeof(double), typeof(SfRating), 50d);

        public static readonly BindableProperty ItemSpacingProperty =
            BindableProperty.Create(nameof(ItemSpacing), typeof(double), typeof(SfRating), 5d);

        public static readonly BindableProperty PrecisionProperty =
            BindableProperty.Create(nameof(Precision), typeof(Precision), typeof(SfRating), Precision.Standard);

        public static readonly BindableProperty RatingSettingsProperty =
            BindableProperty.Create(nameof(RatingSettings), typeof(SfRatingSettings), typeof(SfRating), null,
                defaultValueCreator: bindable => new SfRatingSettings());

        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(double), typeof(SfRating), 0d, BindingMode.TwoWay);

        public SfRating()
        {
            LicenseState.NoteControlCreated(nameof(SfRating));
        }

        public int ItemCount
        {
            get => (int)GetValue(ItemCountProperty);
            set => SetValue(ItemCountProperty, value);
        }

        public double ItemSize
        {
            get => (double)GetValue(ItemSizeProperty);
            set => SetValue(ItemSizeProperty, value);
        }

        public double ItemSpacing
        {
            get => (double)GetValue(ItemSpacingProperty);
            set => SetValue(ItemSpacingProperty, value);
        }

        public Precision Precision
        {
            get => (Precision)GetValue(PrecisionProperty);
            set => SetValue(PrecisionProperty, value);
        }

        public SfRatingSettings RatingSettings
        {
            get => (SfRatingSettings)GetValue(RatingSettingsProperty);
            set => SetValue(RatingSettingsProperty, value);
        }

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
    }
}
