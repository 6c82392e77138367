
/*
 * Code-behind for a content page that installs a control template and then loads its compiled XAML
 * layout.
 */
using Microsoft.AppCenter.Analytics;

using Prism.Navigation;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[Xamarin.Forms.Internals.Preserve(AllMembers = true)]
	public partial class SettingView : ContentPage
	{
		public SettingView()
		{
			// CreatePageTemplateContent is passed as a factory that the template invokes to build
			// its visual tree.
			ControlTemplate = new ControlTemplate(CreatePageTemplateContent);
			InitializeComponent();
		}

		protected override void OnAppearing()
		{
			// Only forwards to the base page; nothing extra runs here.
			base.OnAppearing();
		}
	}
}
