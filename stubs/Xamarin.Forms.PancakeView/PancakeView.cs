// Stand-in for Xamarin.Forms.PancakeView (not the real library). Only the page being deleted
// (BookDetailView.2.xaml) sets anything on a PancakeView; the kept XAML only declares the
// namespace, so this is a plain content view.
namespace Xamarin.Forms.PancakeView
{
    public class PancakeView : ContentView
    {
    }
}
