/*
 * A help popup page whose close button dismisses it by navigating back through the navigation
 * service passed to its constructor.
 */
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReaderHelpView : PopupPage
    {
        readonly INavigationService navigationService;

        public ReaderHelpView(INavigationService navigationService)
        {
            InitializeComponent();
            this.navigationService = navigationService;
        }

        void Close_Button_Clicked(object sender, EventArgs e)
        {
            // The popup does not remove itself; closing is left to the navigation service's back
            // navigation.
            navigationService.GoBackAsync();
        }
    }
}
