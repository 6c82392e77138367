using TalveVio.Mobile.ViewModels;
using Xamarin.Forms;

namespace TalveVio.Mobile.Views
{
    /// <summary>
    /// Each page instance creates its own view model, so no state is shared with other pages.
    /// </summary>
    public class BookDetailView : ContentPage
    {
        public BookDetailView()
        {
            BindingContext = new HomeViewModel();
        }
    }
}
