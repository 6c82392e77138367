// Stand-in for Xamarin.Forms.Skeleton (not the real library). The attached properties are kept on
// the view they are set on; no skeleton placeholder is painted and nothing is animated here.
namespace Xamarin.Forms.Skeleton
{
    public static class Skeleton
    {
        public static readonly BindableProperty AnimationProperty =
            BindableProperty.CreateAttached("Animation", typeof(BaseAnimation), typeof(Skeleton), null);

        public static readonly BindableProperty BackgroundColorProperty =
            BindableProperty.CreateAttached("BackgroundColor", typeof(Color), typeof(Skeleton), Color.Default);

        /// <summary>
        /// No property-changed callback is registered here, so setting IsBusy only stores the
        /// value; in the library, a change of IsBusy is handled on the view.
        /// </summary>
        public static readonly BindableProperty IsBusyProperty =
            BindableProperty.CreateAttached("IsBusy", typeof(bool), typeof(Skeleton), false);

        public static readonly BindableProperty IsParentProperty =
            BindableProperty.CreateAttached("IsParent", typeof(bool), typeof(Skeleton), false);

        public static BaseAnimation GetAnimation(BindableObject bindable) => (BaseAnimation)bindable.GetValue(AnimationProperty);

        public static void SetAnimation(BindableObject bindable, BaseAnimation value) => bindable.SetValue(AnimationProperty, value);

        public static Color GetBackgroundColor(BindableObject bindable) => (Color)bindable.GetValue(BackgroundColorProperty);

        public static void SetBackgroundColor(BindableObject bindable, Color value) => bindable.SetValue(BackgroundColorProperty, value);

        public static bool GetIsBusy(BindableObject bindable) => (bool)bindable.GetValue(IsBusyProperty);

        public static void SetIsBusy(BindableObject bindable, bool value) => bindable.SetValue(IsBusyProperty, value);

        public static bool GetIsParent(BindableObject bindable) => (bool)bindable.GetValue(IsParentProperty);

        public static void SetIsParent(BindableObject bindable, bool value) => bindable.SetValue(IsParentProperty, value);
    }
}
