/*
 * Collects the string keys used with Xamarin.Forms MessagingCenter and for naming tabs, so senders
 * and subscribers share one spelling. A subscriber receives a message only when both its key and
 * its sender type match the Subscribe call, as App does with NavigatedToEBook.
 */
namespace TalveVio.Mobile
{
    public class MessengerKeys
    {
        /// <summary>
        /// The value differs from the constant's name, so code must use the constant rather than
        /// the name as the message string.
        /// </summary>
        public const string AppResumed = "OnAppResume";
        public const string AudioBookPlayStarted = "AudioBookPlayStarted";
        public const string CompletedBook = "CompletedBook";
        public const string ContentLoadingCompleted = "ContentLoadingCompleted";
        public const string ContentLoadingStarted = "ContentLoadingStarted";
        public const string DownloadEBookFromStore = "DownloadEbookFromStore";
        /// <summary>
        /// EBookPurchased and EbookPurchased hold values that differ only in case. MessagingCenter
        /// compares keys exactly, so they are separate messages.
        /// </summary>
        public const string EBookPurchased = "EBookPurchased";
        public const string EbookPurchased = "EbookPurchased";
        public const string LoadContentOnReader = "LoadContentOnReader";
        public const string NavigatedToAudioBook = "NavigatedToAudioBook";
        public const string NavigatedToEBook = "NavigatedToEBook";
        public const string NewChapterLoaded = "NewChapterLoaded";
        public const string RefreshShelf = "RefreshShelf";
        public const string SetLandscapeModeOff = "SetLandscapeModeOff";
        public const string SetLandscapeModeOn = "SetLandscapeModeOn";
        /// <summary>
        /// The tab names are lowercase identifiers, not message keys.
        /// </summary>
        public const string TabNameHome = "home";
        public const string TabNameShelf = "shelf";
        public const string TabNameStore = "store";
        public const string TabNameStoreAuthor = "tabnamestoreauthor";
        public const string TabNameStoreFree = "storefree";
        public const string TabSwitched = "TabSwitched";
        public const string TabSwitchRequest = "TabSwitchRequest";
        public const string ToggleBookReaderToC = "ToggleBookReaderToC";
        public const string ToggleCategoryMenu = "ToggleCategoryMenu";
        public const string ToggleChapterDisplayPanel = "ToggleChapterDisplayPanel";
        public const string ToggleNarrationSpeedPanel = "ToggleNarrationSpeedPanel";
        public const string TogglePaymentPanel = "TogglePaymentPanel";
        public const string UpdateFontSize = "UpdateFontSize";
        public const string UpdateUserProfile = "updateuserprofile";
        public const string UserLoggedIn = "UserLoggedIn";
        public const string UserLoggedOut = "UserLoggedOut";
    }
}
