using TalveVio.Mobile.Core.Services;
using TalveVio.Mobile.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookDetailView : ContentPage
    {
        public BookDetailView() => InitializeComponent();

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // AutoPlay starts the animation, so pause whenever the page's parent changes.
            if (audioplay_animation != null)
            {
                audioplay_animation.Pause();
            }
        }

        public void StopPlayer(bool force = false)
        {
            if (audioplay_animation == null) return;

            // Marshals to the main thread because Pause touches the view, so StopPlayer can be
            // called from any thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Force pauses even when not reported playing; a completed animation is never
                // paused.
                if ((audioplay_animation.IsPlaying || force) && !audioplay_animation.IsCompleted)
                {
                    audioplay_animation.Pause();
                }
            });
        }
    }
}
