/*
 * Code-behind for a compiled XAML page whose only override passes OnAppearing to the base
 * ContentPage.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TalveVio.Mobile.ViewModels;

namespace TalveVio.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FreeBooksView : ContentPage
	{
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
