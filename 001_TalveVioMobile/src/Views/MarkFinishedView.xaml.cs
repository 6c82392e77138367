/*
 * Code-behind for a XAML-defined Frame, with its markup compiled ahead of time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarkFinishedView : Frame
    {
        public MarkFinishedView()
        {
            // Builds the elements declared in XAML; without this call the frame stays empty.
            InitializeComponent();
        }
    }
}
