/*
 * Pauses the header's Lottie play animation, found by name in the page's control template on each
 * access, when the page gets a parent or a caller stops the player.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
    public partial class BookDetailView : ContentPage
    {
        /// <summary>
        /// The header's play animation sits in the page's ControlTemplate, which gives it no field.
        /// </summary>
        private Lottie.Forms.AnimationView audioplay_animation => GetTemplateChild("audioplay_animation") as Lottie.Forms.AnimationView;

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // The lookup yields null if the template has no AnimationView of that name.
            if (audioplay_animation != null)
            {
                audioplay_animation.Pause();
            }
        }

        public void StopPlayer(bool force = false)
        {
            if (audioplay_animation == null) return;

            // Runs on the main thread; force pauses even when IsPlaying is false, but a completed
            // animation is never paused.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if ((audioplay_animation.IsPlaying || force) && !audioplay_animation.IsCompleted)
                {
                    audioplay_animation.Pause();
                }
            });
        }
    }
}
