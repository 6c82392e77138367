// Stand-in for Syncfusion.SfTabView.XForms (not the real library). Only the page being deleted
// (BookStoreView.2.xaml) sets anything on a tab view, so this is a plain content view that keeps
// the namespace and assembly. It runs unlicensed and says so once on the device log.
using Syncfusion.Licensing;
using Xamarin.Forms;

namespace Syncfusion.XForms.TabView
{
    public class SfTabView : ContentView
    {
        public SfTabView()
        {
            LicenseState.NoteControlCreated(nameof(SfTabView));
        }
    }
}
