using Xamarin.Forms;

namespace TalveVio.Mobile.Core.Effects
{
    /// <summary>
    /// Marks which safe-area edges a view keeps clear of (notch, status and home bars). Android
    /// lays the app out inside the safe area already, so there the value is only stored.
    /// </summary>
    public static class SafeAreaInsetEffect
    {
        public static readonly BindableProperty InsetsProperty =
            BindableProperty.CreateAttached(
                "Insets",
                typeof(SafeAreaInsets),
                typeof(SafeAreaInsetEffect),
                SafeAreaInsets.None);

        public static SafeAreaInsets GetInsets(BindableObject view)
        {
            return (SafeAreaInsets)view.GetValue(InsetsProperty);
        }

        public static void SetInsets(BindableObject view, SafeAreaInsets value)
        {
            view.SetValue(InsetsProperty, value);
        }
    }
}
