/*
 * A Xamarin.Forms audiobook player page that slides two bottom panels, a chapter list and a
 * narration-speed picker, open and closed by animating their HeightRequest. While the page is
 * visible, it handles bool toggle messages from view models through MessagingCenter and runs them
 * on the main thread. Leaving the page collapses both panels and unsubscribes. Opening either
 * panel first closes the other.
 */
using TalveVio.Mobile.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AudioBookPlayerView : ContentPage
    {
        /// <summary>
        /// Screen height in device-independent units. For example, 2400 px at density 3 gives 800,
        /// so the chapters panel opens to 480 and the speed panel to about 133.
        /// </summary>
        private readonly double mainDisplayHeight;
        private readonly AudioBookPlayerViewModel viewModel;

        public AudioBookPlayerView()
        {
            ControlTemplate = new ControlTemplate(() => new PlayerTemplateLoader().LoadDataTemplate());
            InitializeComponent();
            chaptersCollection.ItemTemplate = new DataTemplate(() => new ChapterItemTemplate().LoadDataTemplate());

            double density = DeviceDisplay.MainDisplayInfo.Density;
            mainDisplayHeight = DeviceDisplay.MainDisplayInfo.Height / density;

            // Null when BindingContext is not an AudioBookPlayerViewModel at this point;
            // OpenChapterDisplayPanel guards for that with a null-conditional access.
            viewModel = BindingContext as AudioBookPlayerViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The bool argument means true to flip the panel's state and false to force it closed.
            MessagingCenter.Subscribe<ViewModelBase, bool>(this, "ToggleChapterDisplayPanel",
                (sender, args) =>
                {
                    Device.BeginInvokeOnMainThread(() => ToggleChaptersDisplayPanel(args));
                });

            MessagingCenter.Subscribe<ViewModelBase, bool>(this, "ToggleNarrationSpeedPanel",
                (sender, args) =>
                {
                    Device.BeginInvokeOnMainThread(() => ToggleNarrationSpeedPanel(args));
                });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Collapses panels so they are not left expanded when the page appears again.
            CloseChapterDisplayPanel();
            CloseNarrationSpeedPane();

            MessagingCenter.Unsubscribe<ViewModelBase, bool>(this, "ToggleChapterDisplayPanel");
            MessagingCenter.Unsubscribe<ViewModelBase, bool>(this, "ToggleNarrationSpeedPanel");
        }

        private void Cancel_Panel(object sender, EventArgs e)
        {
            CloseChapterDisplayPanel();
        }

        private void CloseChapterDisplayPanel()
        {
            // A HeightRequest of 0 means the panel is already collapsed, so no closing animation
            // runs.
            if (ebookChaptersPanel.HeightRequest == 0)
            {
                return;
            }

            // Animates the height from three fifths of the screen down to 0 over 600 ms, with 32
            // ms frame steps.
            ebookChaptersPanel.Animate("anim", input => ebookChaptersPanel.HeightRequest = input, mainDisplayHeight * 3 / 5, 0, 32, 600, Easing.SinOut);
        }

        private void CloseNarrationSpeedPane()
        {
            if (narrationSpeedPanel.HeightRequest == 0)
            {
                return;
            }

            narrationSpeedPanel.Animate("anim", input => narrationSpeedPanel.HeightRequest = input, mainDisplayHeight * 1 / 6, 0, 32, 300, Easing.SinOut);
        }

        private void OpenChapterDisplayPanel()
        {
            // Closes the speed panel so only the chapters panel ends up open.
            CloseNarrationSpeedPane();

            if (ebookChaptersPanel.HeightRequest != 0)
            {
                return;
            }

            ebookChaptersPanel.Animate("anim", input => ebookChaptersPanel.HeightRequest = input, 0, mainDisplayHeight * 3 / 5, 32, 600, Easing.CubicOut);
            var currentChapter = viewModel?.CurrentChapter;
            // Scrolls the list so the current chapter is shown first.
            chaptersCollection.ScrollTo(currentChapter, position: ScrollToPosition.Start, animate: false);
        }

        private void OpenNarrationSpeedPane()
        {
            CloseChapterDisplayPanel();

            if (narrationSpeedPanel.HeightRequest != 0)
            {
                return;
            }

            narrationSpeedPanel.Animate("anim", input => narrationSpeedPanel.HeightRequest = input, 0, mainDisplayHeight * 1 / 6, 32, 300, Easing.CubicOut);
        }

        private void ToggleChaptersDisplayPanel(bool toggle)
        {
            // False always closes, whatever the panel's current height.
            if (!toggle)
            {
                CloseChapterDisplayPanel();
                return;
            }

            // Checks the rendered Height rather than HeightRequest to decide whether to open or
            // close.
            if (ebookChaptersPanel.Height == 0)
            {
                OpenChapterDisplayPanel();
            }
            else
            {
                CloseChapterDisplayPanel();
            }
        }

        private void ToggleNarrationSpeedPanel(bool toggle)
        {
            if(!toggle)
            {
                CloseNarrationSpeedPane();
                return;
            }

            if (narrationSpeedPanel.Height == 0)
            {
                OpenNarrationSpeedPane();
            }
            else
            {
                CloseNarrationSpeedPane();
            }
        }
    }
}
