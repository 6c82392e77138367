using Prism.Mvvm;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagePopupWithImageView : PopupPage
    {
        static MessagePopupWithImageView()
        {
            // Its XAML binds to the message popup's view model, which the name convention misses.
            ViewModelLocationProvider.Register(typeof(MessagePopupWithImageView).ToString(), typeof(ViewModels.Popups.MessagePopupViewModel));
        }

        public MessagePopupWithImageView()
        {
            // Builds the XAML layout; Prism's AutowireViewModel attribute supplies the
            // BindingContext.
            InitializeComponent();
        }
    }
}
