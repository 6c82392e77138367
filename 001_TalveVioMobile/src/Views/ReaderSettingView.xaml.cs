/*
 * Popup page whose layout comes entirely from its compiled XAML markup.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReaderSettingView : PopupPage
	{
		public ReaderSettingView()
		{
			// Creates the controls declared in the XAML.
			InitializeComponent();
		}
	}
}
