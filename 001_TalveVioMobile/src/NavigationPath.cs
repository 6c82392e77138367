namespace TalveVio.Mobile
{
    /// <summary>
    /// The navigation keys of the app's pages, popups and dialogs. The member names are the keys,
    /// so pages navigated to by literal ("ShelfDetail", "../AuthorProfile") keep these spellings.
    /// </summary>
    public enum NavigationPath
    {
        HomeTab,
        SettingView,
        Root,
        StoreTab,
        BookStoreByCategory,
        ShelfTab,
        AuthorProfile,
        ShelfDetail,
        EbookReader,
        BookDetail,
        SampleBook,
        AudioBookPlayer,
        UserProfileView,
        SignInView,
        AllAuthorsView,
        LoginRequiredView,
        ReaderSettingView,
        CountrySelector,
        ReaderHelpView,
        UpdateNotifyerView,
        AudioSamplePlayer,
        RequiredSettingsView,
        SearchView,
        DeleteAccountView,
        TimedPopup,
        MessagePopup
    }
}
