/*
 * Code-behind for a XAML content view whose bindable ExpandedView flag, false by default, enables
 * or disables the gotoPlayerLabel element each time the flag changes value.
 */
using TalveVio.Mobile.ViewModels;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MiniPlayerView : ContentView
    {
        /// <summary>
        /// TwoWay mode sends any value set on this property back to the bound source as well as
        /// receiving updates from it.
        /// </summary>
        public static readonly BindableProperty ExpandedViewProperty = BindableProperty.Create(nameof(ExpandedView), typeof(bool), typeof(MiniPlayerView), false, BindingMode.TwoWay, 
            propertyChanged: OnExpandedViewPropertyChanged);

        public MiniPlayerView()
        {
            InitializeComponent();
        } 

        public bool ExpandedView { get => (bool)GetValue(ExpandedViewProperty); set => SetValue(ExpandedViewProperty, value); }

        /// <summary>
        /// The label keeps its XAML state until the first change.
        /// </summary>
        static void OnExpandedViewPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue == oldValue) return;
            (bindable as MiniPlayerView)!.gotoPlayerLabel.IsEnabled = (bool)newValue;
        }
    }
}
