using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TalveVio.Mobile.ViewModels;

namespace TalveVio.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShelfItemDetailView : ContentPage
    {
    }
}
