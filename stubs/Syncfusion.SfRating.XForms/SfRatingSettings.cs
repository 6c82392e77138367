// Stand-in for Syncfusion.SfRating.XForms (not the real library): how rated and unrated items are
// drawn. Bindable, so the app's AppThemeBinding colours work.
using Xamarin.Forms;

namespace Syncfusion.SfRating.XForms
{
    public class SfRatingSettings : BindableObject
    {
        public static readonly BindableProperty RatedFillProperty =
            BindableProperty.Create(nameof(RatedFill), typeof(Color), typeof(SfRatingSettings), Color.Default);

        public static readonly BindableProperty RatedStrokeWidthProperty =
            BindableProperty.Create(nameof(RatedStrokeWidth), typeof(double), typeof(SfRatingSettings), 1d);

        public static readonly BindableProperty UnRatedFillProperty =
            BindableProperty.Create(nameof(UnRatedFill), typeof(Color), typeof(SfRatingSettings), Color.Default);

        public static readonly BindableProperty UnRatedStrokeWidthProperty =
            BindableProperty.Create(nameof(UnRatedStrokeWidth), typeof(double), typeof(SfRatingSettings), 1d);

        public Color RatedFill
        {
            get => (Color)GetValue(RatedFillProperty);
            set => SetValue(RatedFillProperty, value);
        }

        public double RatedStrokeWidth
        {
            get => (double)GetValue(RatedStrokeWidthProperty);
            set => SetValue(RatedStrokeWidthProperty, value);
        }

        public Color UnRatedFill
        {
            get => (Color)GetValue(UnRatedFillProperty);
            set => SetValue(UnRatedFillProperty, value);
        }

        public double UnRatedStrokeWidth
        {
            get => (double)GetValue(UnRatedStrokeWidthProperty);
            set => SetValue(UnRatedStrokeWidthProperty, value);
        }
    }
}
