/*
 * Sign-in page that assigns a control template, then loads its compiled XAML content.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views.Account
{

    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class SignInView : ContentPage
	{

        public SignInView()
		{
			// The template gets CreatePageContentTemplate as its factory and calls it to build the
			// page's visual tree.
			ControlTemplate = new ControlTemplate(CreatePageContentTemplate);
			InitializeComponent();
        }
    }
}
