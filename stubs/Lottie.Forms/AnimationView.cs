// Stand-in for Lottie.Forms (not the real library). No Lottie renderer exists here: the view draws
// nothing and keeps its settings and a play state only. It plays while AutoPlay is on and an
// animation is set, until Pause; with no frames drawn it never reaches the end of an animation.
using Xamarin.Forms;

namespace Lottie.Forms
{
    public class AnimationView : View
    {
        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(object), typeof(AnimationView), null, propertyChanged: OnAnimationChanged);

        public static readonly BindableProperty AnimationSourceProperty =
            BindableProperty.Create(nameof(AnimationSource), typeof(AnimationSource), typeof(AnimationView), AnimationSource.AssetOrBundle);

        public static readonly BindableProperty AutoPlayProperty =
            BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(AnimationView), true);

        public static readonly BindableProperty CacheCompositionProperty =
            BindableProperty.Create(nameof(CacheComposition), typeof(bool), typeof(AnimationView), true);

        public static readonly BindableProperty FallbackResourceProperty =
            BindableProperty.Create(nameof(FallbackResource), typeof(ImageSource), typeof(AnimationView), null);

        public static readonly BindableProperty RepeatCountProperty =
            BindableProperty.Create(nameof(RepeatCount), typeof(int), typeof(AnimationView), 0);

        public static readonly BindableProperty RepeatModeProperty =
            BindableProperty.Create(nameof(RepeatMode), typeof(RepeatMode), typeof(AnimationView), RepeatMode.Restart);

        private bool paused;

        /// <summary>
        /// The animation to play: a file name (e.g. "audio_play.json") looked up by AnimationSource.
        /// </summary>
        public object Animation
        {
            get => GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        public AnimationSource AnimationSource
        {
            get => (AnimationSource)GetValue(AnimationSourceProperty);
            set => SetValue(AnimationSourceProperty, value);
        }

        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        public bool CacheComposition
        {
            get => (bool)GetValue(CacheCompositionProperty);
            set => SetValue(CacheCompositionProperty, value);
        }

        /// <summary>
        /// The image shown where the animation can't be played.
        /// </summary>
        public ImageSource FallbackResource
        {
            get => (ImageSource)GetValue(FallbackResourceProperty);
            set => SetValue(FallbackResourceProperty, value);
        }

        public int RepeatCount
        {
            get => (int)GetValue(RepeatCountProperty);
            set => SetValue(RepeatCountProperty, value);
        }

        public RepeatMode RepeatMode
        {
            get => (RepeatMode)GetValue(RepeatModeProperty);
            set => SetValue(RepeatModeProperty, value);
        }

        /// <summary>
        /// Never true here: no frames are played, so no animation reaches its end.
        /// </summary>
        public bool IsCompleted => false;

        public bool IsPlaying => !this.paused && AutoPlay && Animation != null;

        public void Pause()
        {
            this.paused = true;
        }

        private static void OnAnimationChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A new animation starts over, as a newly loaded one would.
            ((AnimationView)bindable).paused = false;
        }
    }
}
