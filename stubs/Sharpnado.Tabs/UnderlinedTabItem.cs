// Stand-in for Sharpnado.Tabs (not the real library): a text tab underlined while selected.
using Xamarin.Forms;

namespace Sharpnado.Tabs
{
    public class UnderlinedTabItem : TabItem
    {
        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create(nameof(Label), typeof(string), typeof(UnderlinedTabItem), null);

        public UnderlinedTabItem()
        {
            var text = new Xamarin.Forms.Label { HorizontalTextAlignment = TextAlignment.Center };
            text.SetBinding(Xamarin.Forms.Label.TextProperty, new Binding(nameof(Label), source: this));

            var underline = new BoxView { HeightRequest = 2 };
            underline.SetBinding(IsVisibleProperty, new Binding(nameof(IsSelected), source: this));

            Content = new StackLayout
            {
                Spacing = 0,
                Children = { text, underline }
            };
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }
    }
}
