/*
 * Registers each navigable page, dialog and popup with Prism's container through an extension
 * method that App.RegisterTypes calls before it registers services. Each page's route name comes
 * from nameof on a NavigationPath member. String URIs built elsewhere, such as
 * "/NavigationPage/Root", must therefore match those member names exactly, and renaming a member
 * changes the route. A page registered without a view model gets one from the Views-to-ViewModels
 * naming convention set in App.
 */
using TalveVio.Mobile.ViewModels;
using TalveVio.Mobile.ViewModels.Store;
using TalveVio.Mobile.Views;
using TalveVio.Mobile.Views.Account;
using TalveVio.Mobile.Views.Popups;
using TalveVio.Mobile.Views.Store;
using Prism.Ioc;
using Prism.Plugin.Popups;
using Xamarin.Forms;

namespace TalveVio.Mobile
{
    internal static class NavigationRegistry
    {
        public static IContainerRegistry RegisterNavigationRoutes(this IContainerRegistry containerRegistry)
        {
            // Replaces the navigation service with one that can also show popup pages, so it must
            // be registered before anything resolves navigation.
            containerRegistry.RegisterPopupNavigationService();

            // Container
            containerRegistry.RegisterForNavigation<NavigationPage>();

            // Content
            containerRegistry.RegisterForNavigation<HomeView>(nameof(NavigationPath.HomeTab));
           
            containerRegistry.RegisterForNavigation<SettingView>(nameof(NavigationPath.SettingView));

            // Root is the route App navigates to once a currency is stored. The typeof overload
            // registers a view the same way as the generic one.
            containerRegistry.RegisterForNavigation(typeof(RootView), nameof(NavigationPath.Root));

            containerRegistry.RegisterForNavigation(typeof(BookStoreView), nameof(NavigationPath.StoreTab));

            containerRegistry.RegisterForNavigation(typeof(BookStoreFilteredView), nameof(NavigationPath.BookStoreByCategory));

            containerRegistry.RegisterForNavigation(typeof(ShelfView), nameof(NavigationPath.ShelfTab));
            
            containerRegistry.RegisterForNavigation(typeof(AuthorProfileView), nameof(NavigationPath.AuthorProfile));

            containerRegistry.RegisterForNavigation(typeof(ShelfItemDetailView), nameof(NavigationPath.ShelfDetail));

            containerRegistry.RegisterForNavigation<EbookReaderView>(nameof(NavigationPath.EbookReader));
            
            containerRegistry.RegisterForNavigation(typeof(BookDetailView), nameof(NavigationPath.BookDetail));
            
            containerRegistry.RegisterForNavigation<SampleEBookView>(nameof(NavigationPath.SampleBook));
            
            containerRegistry.RegisterForNavigation(typeof(AudioBookPlayerView), nameof(NavigationPath.AudioBookPlayer));

            containerRegistry.RegisterForNavigation(typeof(UserProfileView), nameof(NavigationPath.UserProfileView));
            
            containerRegistry.RegisterForNavigation(typeof(SignInView), nameof(NavigationPath.SignInView));

            containerRegistry.RegisterForNavigation(typeof(AllAuthorsView), nameof(NavigationPath.AllAuthorsView));
            
            containerRegistry.RegisterForNavigation(typeof(LoginRequiredView), nameof(NavigationPath.LoginRequiredView));
            
            containerRegistry.RegisterForNavigation(typeof(ReaderSettingView), nameof(NavigationPath.ReaderSettingView));
            
            containerRegistry.RegisterForNavigation<CountrySelectorView>(nameof(NavigationPath.CountrySelector));
            
            containerRegistry.RegisterForNavigation<ReaderHelpView>(nameof(NavigationPath.ReaderHelpView));

            containerRegistry.RegisterForNavigation<UpdateNotifyerView>(nameof(NavigationPath.UpdateNotifyerView));

            containerRegistry.RegisterForNavigation<AudioSamplePlayerView>(nameof(NavigationPath.AudioSamplePlayer));

            // RequiredSettingsView is the route App navigates to when no currency is stored.
            containerRegistry.RegisterForNavigation<RequiredSettingsView>(nameof(NavigationPath.RequiredSettingsView));
            
            containerRegistry.RegisterForNavigation<SearchView>(nameof(NavigationPath.SearchView));
            
            containerRegistry.RegisterForNavigation<DeleteAccountView>(nameof(NavigationPath.DeleteAccountView));
            
            // Dialogs are registered with explicit view models and named after their view types,
            // so they are opened by names like RateBookView rather than by NavigationPath members.
            containerRegistry.RegisterDialog<RateBookView, RateBookViewModel>(nameof(RateBookView));
            
            containerRegistry.RegisterDialog<MarkFinishedView, MarkFinishedViewModel>(nameof(MarkFinishedView));
            
            containerRegistry.RegisterDialog<TelebirrInstructionsView, TelebirrInstructionsViewModel>(nameof(TelebirrInstructionsView));
            
            // Popup
            containerRegistry.RegisterForNavigation<TimedPopupView>(nameof(NavigationPath.TimedPopup));

            containerRegistry.RegisterForNavigation<MessagePopupView>(nameof(NavigationPath.MessagePopup));

            // Returning the registry lets callers chain further registrations.
            return containerRegistry;
        }
    }
}
