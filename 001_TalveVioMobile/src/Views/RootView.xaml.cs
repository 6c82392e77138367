/*
 * Root page that switches to its third child page whenever a view model sends a "shelf" tab-switch
 * request.
 */
using TalveVio.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RootView 
    {
        public RootView()
        {
            InitializeComponent();

            MessagingCenter.Subscribe<ViewModelBase, string>(this, "TabSwitchRequest", async (sender, tabname) => {

                // Senders may publish from any thread, so the page change is marshalled onto the
                // main thread.
                await Device.InvokeOnMainThreadAsync(() => {

                    // The comparison is case-sensitive, and any other tab name is ignored.
                    if (tabname.Equals("shelf"))
                    {
                        // Index 2 is the third child page.
                        CurrentPage = Children[2];
                    }
                });

            });
        }
    }
}
