/*
 * Drives an e-book reading screen: on arrival it opens the selected book either by parsing a local
 * EPUB file in full or by streaming metadata and one section at a time, and it resumes at the
 * locally saved reading position. Content reaches the page view only through MessagingCenter
 * messages, and the view reports page turns back through HandlePageChangedCommand. Each page turn
 * updates ReadingProgressFraction, which drives the percentage and a save to the local repository
 * and then the remote progress service. CurrentEbookViewModel, CurrentLoadedContent and
 * CurrentLoadedSection are shared by every navigation method, and IsLoadingEbook gates the
 * navigation commands while a section loads. CurrentEbook must be set before OpenEBookAsync runs,
 * because every load reads its Id and BookFileUri.
 */
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Services;
using TalveVio.Mobile.Services.Remote;
using TalveVio.Mobile.Views;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalveVio.Mobile.ViewModels
{
    /// <summary>
    /// Book loading and chapter moves go through the commands below, and navigation handling goes
    /// through the two Prism navigation callbacks.
    /// </summary>
    public class EbookReaderViewModel : ViewModelBase, INavigationAware, INavigatedAware
    {
        private readonly IAnalyticsService analyticsService;
        private readonly IBookRatingService bookRatingService;
        private readonly ICrashReportingService crashReportingService;
        private readonly IDialogService dialogService;
        private readonly IEBookShelfRepositoryService ebookShelfRepoService;
        private readonly IEbookStreamService ebookStreamService;
        private readonly IEpubLoaderService epubLoaderService;
        private readonly ILocalCacheService localCacheService;
        private readonly INavigationService navigationService;
        private readonly IReadingProgressService readingProgService;
        private readonly ISettingService settingService;
        /// <summary>
        /// Shelf entry of the open book, set in OnNavigatedTo before any load runs.
        /// </summary>
        private ShelfItemViewModel currentEbook;
        /// <summary>
        /// The section whose HTML the view currently shows; its FilePath is the key used to find
        /// the current index in SectionList.
        /// </summary>
        private EpubContentElement currentLoadedContent;
        /// <summary>
        /// Character range of the shown section, used to turn page numbers into whole-book
        /// progress.
        /// </summary>
        private EbookSection currentLoadedSection;
        private EBookNavigationItemViewModel currentNavigationItem;
        private ICommand handlePageChangedCommand;
        private bool isDrawerOpen;
        /// <summary>
        /// Screen-on state captured on each arrival before this view model forces it on, so leaving
        /// the page only turns it off if it was off at arrival.
        /// </summary>
        private bool IsKeepScreenOnEnabled;
        /// <summary>
        /// Set only when the book demands landscape and the device was in portrait on arrival, so
        /// only that forced rotation is undone when leaving by back.
        /// </summary>
        private bool isLandscapeModeForced;
        private bool isLoadingEbook;
        private bool isOffline;
        /// <summary>
        /// Progress read from the local shelf repository before the book opens; null means start at
        /// the first section.
        /// </summary>
        private ReadingProgress lastReadingProgress;
        private ICommand loadChapterCommand;
        private ICommand loadEbookOnReaderCommand;
        private EBookViewModel loadedEBook;
        private ICommand loadNextChapterCommand;
        private ICommand loadPrevChapterCommand;
        private ICommand loadSelectedSectionCommand;
        private ICommand openUrlCommand;
        private ICommand panelToggleCommand;
        private double readingProgressFraction;
        private double readingProgressPercentage;
        private ICommand toggleTocCommand;
        /// <summary>
        /// Starts true so the header and footer show when the book opens; the first reported page
        /// change hides them.
        /// </summary>
        private bool isHeaderandFooterOpen = true;

        /// <summary>
        /// Connectivity is subscribed here and unsubscribed only when the page is left by back
        /// navigation.
        /// </summary>
        internal EbookReaderViewModel(INavigationService navigationService,
                                      IEpubLoaderService epubLoaderService,
                                      IEBookShelfRepositoryService ebookShelfRepoService,
                                      ISettingService settingService,
                                      IReadingProgressService readingProgService,
                                      IEbookStreamService ebookStreamService,
                                      ILocalCacheService localCacheService,
                                      IAnalyticsService analyticsService,
                                      ICrashReportingService crashReportingService,
                                      IBookRatingService bookRatingService,
                                      IDialogService dialogService) : base(crashReportingService, analyticsService, navigationService)
        {
            this.navigationService = navigationService;
            this.epubLoaderService = epubLoaderService;
            this.ebookShelfRepoService = ebookShelfRepoService;
            this.settingService = settingService;
            this.readingProgService = readingProgService;
            this.ebookStreamService = ebookStreamService;
            this.localCacheService = localCacheService;
            this.analyticsService = analyticsService;
            this.crashReportingService = crashReportingService;
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            this.bookRatingService = bookRatingService;
            this.dialogService = dialogService;
        }

        public ShelfItemViewModel CurrentEbook { get => currentEbook; set => SetProperty(ref currentEbook, value); }
        public EBookViewModel CurrentEbookViewModel { get => loadedEBook; set => SetProperty(ref loadedEBook, value); }
        /// <summary>
        /// Changing the loaded content also reselects the matching table-of-contents item through
        /// OnCurrentLoadedContentChanged.
        /// </summary>
        public EpubContentElement CurrentLoadedContent { get => currentLoadedContent; set => SetProperty(ref currentLoadedContent, value, OnCurrentLoadedContentChanged); }
        public EbookSection CurrentLoadedSection { get => currentLoadedSection; set => SetProperty(ref currentLoadedSection, value); }
        public EBookNavigationItemViewModel CurrentNavigationItem { get => currentNavigationItem; set => SetProperty(ref currentNavigationItem, value); }
        /// <summary>
        /// Stays null until the view reports its first page change, and both save methods return
        /// early while it is null.
        /// </summary>
        public PageDetail CurrentPageDetail { get; set; }
        /// <summary>
        /// Each command is created on first access and cached in its field, so bindings keep
        /// receiving the same instance.
        /// </summary>
        public ICommand HandlePageChangedCommand => handlePageChangedCommand ?? (handlePageChangedCommand = new Command<object>((eventArg) => HandlePageChanged(eventArg)));
        public bool IsHeaderAndFooterOpen { get => isHeaderandFooterOpen; set => SetProperty(ref isHeaderandFooterOpen, value); }
        public bool IsLoadingEbook { get => isLoadingEbook; set => SetProperty(ref isLoadingEbook, value); }
        public bool IsOffline { get => isOffline; set => SetProperty(ref isOffline, value); }
        public bool IsTocPanelOpen { get => isDrawerOpen; set => SetProperty(ref isDrawerOpen, value); }
        /// <summary>
        /// The chapter-loading commands share CanLoadNewSection, which reads IsLoadingEbook, so
        /// they report themselves unavailable while a section is loading.
        /// </summary>
        public ICommand LoadChapterCommand => loadChapterCommand ?? (loadChapterCommand = new Command<object>(async (chapter) => await LoadSectionAsync(chapter), CanLoadNewSection));
        public ICommand LoadEbookOnReaderCommand => loadEbookOnReaderCommand ?? (loadEbookOnReaderCommand = new Command(async () => await OpenEBookAsync(), CanLoadNewSection));
        public ICommand LoadNextChapterCommand => loadNextChapterCommand ?? (loadNextChapterCommand = new Command(async () => await LoadNextChapterAsync(), CanLoadNewSection));
        public ICommand LoadPrevChapterCommand => loadPrevChapterCommand ?? (loadPrevChapterCommand = new Command(async () => await LoadPrevChapterAsync(), CanLoadNewSection));
        public ICommand LoadSelectedSectionCommand => loadSelectedSectionCommand ?? (loadSelectedSectionCommand = new Command<object>(async (section) => await LoadSelectedSectionAsync(section), CanLoadNewSection));
        public ICommand OpenUrlCommand => openUrlCommand ?? (openUrlCommand = new Command(async (url) => await OpenUrlAsync(url)));
        public ICommand PanelToggleCommand => panelToggleCommand ?? (panelToggleCommand = new Command(() => ToggleInfoPanels()));
        /// <summary>
        /// Setting the fraction runs OnReadingProgressChanged, which updates the percentage and
        /// saves progress, so every page turn and section load leads to a save attempt.
        /// </summary>
        public double ReadingProgressFraction { get => readingProgressFraction; set => SetProperty(ref readingProgressFraction, value, OnReadingProgressChanged); }
        public double ReadingProgressPercentage { get => readingProgressPercentage; set => SetProperty(ref readingProgressPercentage, value); }
        /// <summary>
        /// ObservesProperty re-evaluates CanToggleToC whenever CurrentEbookViewModel changes, so
        /// the toggle is enabled only once a book with a table of contents is loaded.
        /// </summary>
        public ICommand ToggleTocCommand => toggleTocCommand ?? (toggleTocCommand = new DelegateCommand<bool?>((open) => ToggleTocPanel(open), (bool? arg) => CanToggleToC(arg)).ObservesProperty(() => CurrentEbookViewModel));

        /// <summary>
        /// Runs on every departure, forward or back: it restores screen and orientation state, then
        /// asks about marking the book finished when progress is near the end.
        /// </summary>
        public async void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Leaving by back closes the reader, so it stops listening to connectivity changes.
            if (parameters?.GetNavigationMode() == NavigationMode.Back)
            {
                Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            }

            // KeepScreenOn and the orientation message touch the display, so they are run on the
            // main thread.
            await Device.InvokeOnMainThreadAsync(() =>
            {
                if (!IsKeepScreenOnEnabled)
                {
                    DeviceDisplay.KeepScreenOn = false;
                }

                // Landscape is turned off only when leaving by back, the device is still in
                // landscape and this view model forced it.
                if (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape && isLandscapeModeForced && parameters.GetNavigationMode() == NavigationMode.Back)
                {
                    MessagingCenter.Send<ViewModelBase>(this, "SetLandscapeModeOff");
                }
            });

            // Within 5 points of 100 means above 95 percent; for example 96 gives |100 - 96| = 4,
            // so the dialog appears, while 95 gives exactly 5 and it does not.
            if (Math.Abs(100 - ReadingProgressPercentage) < 5)

            {
                dialogService.ShowDialog(nameof(MarkFinishedView), null, async result =>
                {
                    // A null result or a missing REPLY key leaves progress as it was already saved
                    // by page turns.
                    if (result != null && result.Parameters.ContainsKey("REPLY"))
                    {
                        // A NO reply saves with an explicit InProgress status, which overrides the
                        // percentage rule; at 99.5 percent the default would have been Completed.
                        if ((string)result.Parameters["REPLY"] == "NO")
                        {
                            await SaveReadinProgressAsync("InProgress").ConfigureAwait(false);
                        }
                        else
                        {
                            await MarkBookAsCompleted().ConfigureAwait(false);
                        }
                    }

                });
            }

        }

        /// <summary>
        /// Handles both arrivals: returning from a child page keeps the loaded book, while a fresh
        /// arrival reads the selected book, forces orientation if required, loads saved progress
        /// and opens the book.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Offline state is set once on arrival and then kept current by the connectivity
            // handler.
            IsOffline = Connectivity.NetworkAccess != NetworkAccess.Internet;
            IsKeepScreenOnEnabled = DeviceDisplay.KeepScreenOn;

            // On back navigation the book is already loaded, so only the busy state is reset and
            // the screen is kept on again.
            if (parameters?.GetNavigationMode() == NavigationMode.Back)
            {
                IsBusy = false;
                DeviceDisplay.KeepScreenOn = true;
                return;
            }

            // The back-navigation test above uses a null-conditional, so a null parameter set only
            // reaches this point on a fresh arrival, where it is reported and nothing loads.
            if (parameters == null)
            {
                await crashReportingService.TrackErrorAsync(new Exception("Parameter is null while navigating to EbookReader."));
                return;
            }

            // A missing book or a blank Id sends the user straight back instead of opening an
            // empty reader.
            var selectedEBook = parameters?.GetValue<BookShelfItem>("selectedBook");
            if (selectedEBook != null && !string.IsNullOrWhiteSpace(selectedEBook.Id))
            {
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    DeviceDisplay.KeepScreenOn = true;
                    // Landscape is requested only from portrait; a device already in landscape is
                    // left alone and isLandscapeModeForced stays false.
                    if (selectedEBook.ForceLandscapeMode)
                    {
                        if (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait)
                        {
                            MessagingCenter.Send<ViewModelBase>(this, "SetLandscapeModeOn");
                            isLandscapeModeForced = true;

                        }
                    }
                });

                CurrentEbook = new ShelfItemViewModel(selectedEBook);
                // Saved progress must be loaded before OpenEBookAsync, which uses it to pick the
                // starting section and position.
                lastReadingProgress = await ebookShelfRepoService.GetReadingProgressForBookAsync(CurrentEbook.Id);

                // Opening runs on the main thread because it sets bound properties and sends
                // messages to the view.
                await Device.InvokeOnMainThreadAsync(async () => await OpenEBookAsync());

                // Sent after opening has finished, carrying the raw shelf item rather than the
                // view model.
                MessagingCenter.Send(this, "NavigatedToEBook", selectedEBook);
            }
            else
            {
                await navigationService.GoBackAsync();
            }
        }

        /// <summary>
        /// Two overloads exist because Command&lt;object&gt; passes a parameter to its can-execute
        /// check while the plain Command does not.
        /// </summary>
        private bool CanLoadNewSection(object args) => !IsLoadingEbook;
        private bool CanLoadNewSection() => !IsLoadingEbook;

        /// <summary>
        /// The argument is ignored; availability depends only on the loaded book having a table of
        /// contents.
        /// </summary>
        private bool CanToggleToC(bool? arg) => CurrentEbookViewModel != null && CurrentEbookViewModel.HasToC;
        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e) => IsOffline = e.NetworkAccess != NetworkAccess.Internet;
        /// <summary>
        /// Records the page the view reports and turns it into whole-book progress by placing the
        /// page proportionally inside the current section's character range.
        /// </summary>
        private void HandlePageChanged(object eventArg)
        {

            if (eventArg is PageChange pageChange)
            {
                CurrentPageDetail = new PageDetail
                {
                    CurrentPage = pageChange.CurrentPage,
                    TotalPages = pageChange.TotalPages,
                    Position = pageChange.Position
                };


                // Nullable doubles make the whole calculation null when no section is loaded, and
                // the null check below then skips the progress update.
                var currentChapterStart = (double?)CurrentLoadedSection?.StartCharacterCount;
                var currentChapterLength = (double?)CurrentLoadedSection?.CharacterCount;

                var currentPageBaseProgress = currentChapterStart;
                // Progress is start + length × page / pages; for a section starting at 1000 with
                // 500 characters on page 2 of 5 this is 1000 + 500 × 2 / 5 = 1200, and with 10000
                // characters in total the fraction is 0.12.
                var currentPageCharacterCount = currentChapterLength * pageChange.CurrentPage;
                var currentPageProgress = currentPageCharacterCount / pageChange.TotalPages;

                var currentProgress = currentPageBaseProgress + currentPageProgress;

                // A zero book length is skipped so the fraction is never divided by zero.
                if (currentProgress != null && CurrentEbookViewModel?.TotalCharacterCount != null && CurrentEbookViewModel.TotalCharacterCount != 0)
                {
                    ReadingProgressFraction = (double)currentProgress / CurrentEbookViewModel.TotalCharacterCount;
                }
            }
            // Any page turn hides the header and footer, even when the argument is not a
            // PageChange.
            IsHeaderAndFooterOpen = false;
        }
        /// <summary>
        /// Sends section HTML to the view with an optional anchor marker and resume position, then
        /// resets progress to the start of the section, or to its end when the view is asked to
        /// open on the last page.
        /// </summary>
        private async Task LoadContentOnReaderAsync(string sectioncontent, bool lastPage = false, string marker = "", int position = 0)
        {
            // Blank content sends nothing and leaves progress unchanged.
            if (string.IsNullOrWhiteSpace(sectioncontent))
            {
                return;
            }

            MessagingCenter.Send(this, "LoadContentOnReader", new EBookSectionData
            {
                Html = sectioncontent,
                IsLastPage = lastPage,
                Marker = marker,
                Position = position

            });

            // For a section starting at 1000 with 500 characters in a 10000-character book this
            // gives 0.10, or 0.15 when lastPage is true.
            if (CurrentEbookViewModel.TotalCharacterCount != 0)
            {
                // CurrentLoadedSection must be set before this call; every caller assigns it just
                // before loading content.
                ReadingProgressFraction = lastPage ? (double)(CurrentLoadedSection.StartCharacterCount + CurrentLoadedSection.CharacterCount) / CurrentEbookViewModel.TotalCharacterCount : (double)CurrentLoadedSection.StartCharacterCount / CurrentEbookViewModel.TotalCharacterCount;
            }
        }
        /// <summary>
        /// Moves to the following section: for a downloaded book it reads already-parsed content,
        /// otherwise it streams that section.
        /// </summary>
        private async Task LoadNextChapterAsync()
        {
            if (CurrentEbookViewModel == null) return;

            // The downloaded path indexes ContentSections with the index found in SectionList, so
            // it relies on both lists holding the sections in the same order.
            if (CurrentEbookViewModel.IsDownloaded)
            {
                if (CurrentEbookViewModel.ContentSections != null)
                {
                    // The index comes from an exact match between ContentId and the loaded
                    // content's FilePath; no match gives -1 and the bounds check below then does
                    // nothing.
                    var currentIndex = CurrentEbookViewModel.SectionList.FindIndex(x => x.ContentId == CurrentLoadedContent?.FilePath);
                    // On the last section the index equals Count - 1, so nothing loads and the
                    // reader stays where it is.
                    if (currentIndex < CurrentEbookViewModel.SectionList.Count - 1 && currentIndex >= 0)
                    {
                        CurrentLoadedContent = CurrentEbookViewModel.ContentSections[currentIndex + 1];
                        CurrentLoadedSection = CurrentEbookViewModel.SectionList[currentIndex + 1];

                        await LoadContentOnReaderAsync(CurrentLoadedContent?.HtmlContent);
                        MessagingCenter.Send(this, "NewChapterLoaded");
                    }
                }
            }
            else
            {
                if (CurrentEbookViewModel.SectionList != null)
                {
                    // IsLoadingEbook is raised before fetching so the navigation commands, through
                    // CanLoadNewSection, read as unavailable while the fetch runs.
                    IsLoadingEbook = true;

                    var currentIndex = CurrentEbookViewModel.SectionList.FindIndex(x => x.ContentId == CurrentLoadedContent?.FilePath);
                    if (currentIndex < CurrentEbookViewModel.SectionList.Count - 1 && currentIndex >= 0)
                    {
                        try
                        {
                            var nextSection = CurrentEbookViewModel.SectionList[currentIndex + 1];
                            // The section is fetched by the book's id, file URI and the next
                            // section's ContentId; a null result leaves the current section shown.
                            var ebookSection = await ebookStreamService.GetEbookSectionAsync(CurrentEbook.Id, CurrentEbook.BookFileUri, nextSection.ContentId);

                            if (ebookSection != null)
                            {
                                CurrentLoadedContent = ebookSection;

                                CurrentLoadedSection = nextSection;

                                await LoadContentOnReaderAsync(CurrentLoadedContent?.HtmlContent);
                                MessagingCenter.Send(this, "NewChapterLoaded");
                            }
                            else
                            {
                                IsLoadingEbook = false;
                                return;
                            }

                        }
                        catch (Exception exception)
                        {
                            // Fetch failures are reported with the view name and leave the current
                            // section in place; the finally block clears the loading flag.
                            await crashReportingService.TrackErrorAsync(exception, new Dictionary<string, string>() { { "View", nameof(EbookReaderViewModel) } });
                        }
                        finally
                        {
                            IsLoadingEbook = false;
                        }
                    }

                    // Clears the flag when the index check fails and the try block never ran.
                    IsLoadingEbook = false;
                }
            }
        }
        /// <summary>
        /// Mirror of LoadNextChapterAsync that goes one section back and opens it on its last page,
        /// so reading continues backwards without a jump.
        /// </summary>
        private async Task LoadPrevChapterAsync()
        {
            if (CurrentEbookViewModel == null) { return; }

            if (CurrentEbookViewModel.IsDownloaded)
            {
                if (CurrentEbookViewModel.ContentSections != null)
                {
                    var currentIndex = CurrentEbookViewModel.SectionList.FindIndex(x => x.ContentId == CurrentLoadedContent?.FilePath);
                    // An index of 0 (the first section) or -1 (no match) fails this check, so
                    // nothing loads.
                    if (currentIndex > 0 && currentIndex <= CurrentEbookViewModel.SectionList.Count - 1)
                    {
                        CurrentLoadedContent = CurrentEbookViewModel.ContentSections[currentIndex - 1];
                        CurrentLoadedSection = CurrentEbookViewModel.SectionList[currentIndex - 1];
                        // lastPage makes the view open at the end of the section and sets progress
                        // to the section's end character.
                        await LoadContentOnReaderAsync(CurrentLoadedContent?.HtmlContent, lastPage: true);
                        MessagingCenter.Send(this, "NewChapterLoaded");
                    }
                }
            }
            else
            {

                // The streamed path also requires loaded content, because the current index is
                // found from its FilePath.
                if (CurrentEbookViewModel.SectionList != null && CurrentLoadedContent != null)
                {
                    IsLoadingEbook = true;

                    var currentIndex = CurrentEbookViewModel.SectionList.FindIndex(x => x.ContentId == CurrentLoadedContent?.FilePath);
                    if (currentIndex > 0 && currentIndex <= CurrentEbookViewModel.SectionList.Count - 1)
                    {
                        try
                        {
                            var prevSection = CurrentEbookViewModel.SectionList[currentIndex - 1];
                            var ebookSection = await ebookStreamService.GetEbookSectionAsync(CurrentEbook.Id, CurrentEbook.BookFileUri, prevSection.ContentId);

                            if (ebookSection != null)
                            {
                                CurrentLoadedContent = ebookSection;
                                CurrentLoadedSection = prevSection;
                                await LoadContentOnReaderAsync(CurrentLoadedContent?.HtmlContent, lastPage: true);
                                MessagingCenter.Send(this, "NewChapterLoaded");
                            }
                            else
                            {
                                IsLoadingEbook = false;
                                return;
                            }
                        }
                        catch (Exception exception)
                        {
                            await crashReportingService.TrackErrorAsync(exception, new Dictionary<string, string>() { { "View", nameof(EbookReaderViewModel) } });
                        }
                        finally
                        {
                            IsLoadingEbook = false;
                        }
                    }
                    IsLoadingEbook = false;
                }
            }
        }
        /// <summary>
        /// Opens the section a ChapterRequest points to, matching on the file name alone and
        /// passing any fragment after '#' on as the marker for the view.
        /// </summary>
        private async Task LoadSectionAsync(object selectedSection)
        {
            if (selectedSection is ChapterRequest request)
            {
                // For a chapter of "Text/Ch03.xhtml#sec2" the last path segment lowercased is
                // "ch03.xhtml#sec2", which gives the file name "ch03.xhtml" and the marker "sec2";
                // without '#' the marker stays empty.
                var requestedFilename = request.Chapter.Split('/').Last().ToLower();
                var sectionMarker = string.Empty;
                var chapterFilename = requestedFilename;

                if (requestedFilename.Contains("#"))
                {
                    chapterFilename = requestedFilename.Split('#').First();
                    sectionMarker = requestedFilename.Split('#').Last();
                }

                // Each ContentId's last segment is lowercased the same way, so folders and letter
                // case in the link do not affect the match, and the first matching file wins.
                var tocchapter = CurrentEbookViewModel.SectionList.FirstOrDefault(x => x.ContentId.Split('/').Last().ToLower() == chapterFilename);
                if (!string.IsNullOrWhiteSpace(tocchapter?.ContentId))
                {
                    if (CurrentEbookViewModel.IsDownloaded)
                    {
                        IsLoadingEbook = true;
                        // For a downloaded book the parsed content is looked up by the full
                        // ContentId, then the section entry is matched back from the content's
                        // FilePath without regard to case.
                        CurrentLoadedContent = CurrentEbookViewModel.GetContentByFileName(tocchapter.ContentId);
                        if (CurrentLoadedContent != null)
                        {
                            CurrentLoadedSection = CurrentEbookViewModel.SectionList.FirstOrDefault(x => x.ContentId.Equals(CurrentLoadedContent.FilePath, StringComparison.OrdinalIgnoreCase));
                            await LoadContentOnReaderAsync(CurrentLoadedContent?.HtmlContent, marker: sectionMarker);
                            MessagingCenter.Send(this, "NewChapterLoaded");

                        }
                        else
                        {
                            IsLoadingEbook = false;
                            return;
                        }
                        IsLoadingEbook = false;
                    }
                    else
                    {
                        try
                        {
                            IsLoadingEbook = true;
                            var ebookSection = await ebookStreamService.GetEbookSectionAsync(CurrentEbook.Id, CurrentEbook.BookFileUri, tocchapter.ContentId);

                            if (ebookSection != null)
                            {
                                CurrentLoadedContent = ebookSection;
                                CurrentLoadedSection = CurrentEbookViewModel.SectionList.FirstOrDefault(x => x.ContentId.Equals(CurrentLoadedContent.FilePath, StringComparison.OrdinalIgnoreCase));
                                await LoadContentOnReaderAsync(CurrentLoadedContent?.HtmlContent, marker: sectionMarker);
                                MessagingCenter.Send(this, "NewChapterLoaded");
                            }
                        }
                        catch (Exception exception)
                        {
                            // Unlike the other loaders, this failure report carries no view name.
                            await crashReportingService.TrackErrorAsync(exception, new Dictionary<string, string>());
                        }
                        finally
                        {
                            IsLoadingEbook = false;
                        }
                    }
                }
                else
                {
                    // A link that matches no section is only logged as an analytics event, and the
                    // reader stays where it is.
                    await analyticsService.TrackEventAsync("navigation_parameter_error", new Dictionary<string, string> { { "Description", "Selected chapter is missing. This indicates a disconnect between navigation of e-book and content." } });
                }
            }
        }
        /// <summary>
        /// Loads the section behind a tapped table-of-contents node and then closes the contents
        /// panel; nodes with children load nothing.
        /// </summary>
        private async Task LoadSelectedSectionAsync(object section)
        {
            if (section is Syncfusion.TreeView.Engine.TreeViewNode navItem)
            {
                if (!navItem.HasChildNodes)
                {
                    // The node content is expected to be a navigation item view model; the as cast
                    // gives null for any other type.
                    var navItemViewModel = navItem.Content as EBookNavigationItemViewModel;

                    if (CurrentEbookViewModel.IsDownloaded)
                    {
                        IsLoadingEbook = true;

                        // The downloaded path looks content up by the lowercased last segment of
                        // the item's path, while the streamed path below passes the full path.
                        CurrentLoadedContent = CurrentEbookViewModel.GetContentByFileName(navItemViewModel.FilePath.Split('/').Last().ToLower());

                        if (CurrentLoadedContent != null)
                        {
                            CurrentLoadedSection = CurrentEbookViewModel.SectionList.FirstOrDefault(x => x.ContentId.Equals(CurrentLoadedContent.FilePath, StringComparison.OrdinalIgnoreCase));
                            await LoadContentOnReaderAsync(CurrentLoadedContent?.HtmlContent);
                            MessagingCenter.Send(this, "NewChapterLoaded");
                        }
                        else
                        {
                            // Content that is not found returns here, before the panel-closing
                            // message, so the panel stays open.
                            IsLoadingEbook = false;
                            return;
                        }
                        IsLoadingEbook = false;
                    }
                    else
                    {
                        IsLoadingEbook = true;
                        try
                        {
                            // A failed or null fetch still reaches the message below, so the panel
                            // closes while the previous section stays shown.
                            var ebookSection = await ebookStreamService.GetEbookSectionAsync(CurrentEbook.Id, CurrentEbook.BookFileUri, navItemViewModel.FilePath);

                            if (ebookSection != null)
                            {
                                CurrentLoadedContent = ebookSection;
                                CurrentLoadedSection = CurrentEbookViewModel.SectionList.FirstOrDefault(x => x.ContentId.Equals(CurrentLoadedContent.FilePath, StringComparison.OrdinalIgnoreCase));
                                await LoadContentOnReaderAsync(CurrentLoadedContent?.HtmlContent);
                                MessagingCenter.Send(this, "NewChapterLoaded");
                            }

                        }
                        catch (Exception exception)
                        {
                            await crashReportingService.TrackErrorAsync(exception, new Dictionary<string, string>() { { "View", nameof(EbookReaderViewModel) } });
                        }
                        finally { IsLoadingEbook = false; }
                    }
                    // Closes the contents panel through the view.
                    MessagingCenter.Send<ViewModelBase, bool>(this, "ToggleBookReaderToC", false);
                }
            }
        }
        /// <summary>
        /// Saves the current position with a Completed status, first locally and then remotely, and
        /// tells the view the book is finished.
        /// </summary>
        private async Task MarkBookAsCompleted()
        {
            // Without loaded content or a reported page there is no position to save, so nothing
            // is recorded and no message is sent.
            if (CurrentLoadedContent == null || CurrentPageDetail == null)
            {
                return;
            }

            var progress = new ReadingProgress
            {
                BookId = CurrentEbook.Id,
                Chapter = CurrentLoadedContent.FilePath,
                LastSync = DateTime.Now,
                Position = CurrentPageDetail != null ? CurrentPageDetail.Position : 0,
                Status = "Completed"
            };

            // A local save failure is not caught here, so the CompletedBook message and the remote
            // save are skipped.
            await ebookShelfRepoService.SaveProgressAsync(progress).ConfigureAwait(false);
            MessagingCenter.Send<ViewModelBase>(this, "CompletedBook");
            try
            {
                // Remote failures are only reported, so the local record stands even when the
                // service call fails.
                await readingProgService.SaveProgressAsync(progress).ConfigureAwait(false);
            }
            catch (Exception ex)
            {

                await crashReportingService.TrackErrorAsync(ex);
            }

        }
        /// <summary>
        /// Keeps the highlighted table-of-contents item in step with whichever section was loaded
        /// last, whatever path loaded it.
        /// </summary>
        private void OnCurrentLoadedContentChanged()
        {
            if (CurrentLoadedContent != null)
            {
                // FindNavItemByPath works on the book view model, which must already be assigned
                // when content is set; OpenEBookAsync assigns it first.
                CurrentNavigationItem = CurrentEbookViewModel?.FindNavItemByPath(CurrentLoadedContent.FilePath);
            }
        }
        /// <summary>
        /// Runs after each change of ReadingProgressFraction: it derives the percentage and saves
        /// progress with the status the percentage implies.
        /// </summary>
        private async void OnReadingProgressChanged()
        {
            // A fraction of 0.995 gives 99.5, which saves as Completed; 0.98 gives 98, which saves
            // as InProgress.
            this.ReadingProgressPercentage = 100 * ReadingProgressFraction;
            await SaveReadinProgressAsync().ConfigureAwait(false);
        }
        /// <summary>
        /// Opens the current book either from a locally cached file, which is parsed in full, or by
        /// streaming metadata and then one section, and starts at the saved chapter when there is
        /// one.
        /// </summary>
        private async Task OpenEBookAsync()
        {
            if (!string.IsNullOrWhiteSpace(CurrentEbook.Id))
            {
                // ContentLoadingStarted is paired with ContentLoadingCompleted at the end; both
                // are sent only when the book has an Id.
                MessagingCenter.Send(this, "ContentLoadingStarted");

                try
                {
                    IsBusy = true;

                    // The presence of a cached file decides between the downloaded path and the
                    // streamed path.
                    var filePath = localCacheService.GetLocalFilePathById(CurrentEbook.Id, CurrentEbook.Type);

                    if (System.IO.File.Exists(filePath))
                    {
                        IsLoadingEbook = true;
                        EPubBook ebook = null;

                        try
                        {
                            // Parsing runs on a worker thread; a failure is reported and leaves
                            // ebook null, which only clears the busy flags.
                            ebook = await Task.Run(() => epubLoaderService.LoadEBookFromFile(filePath));
                        }
                        catch (Exception exception)
                        {
                            await crashReportingService.TrackErrorAsync(exception);
                        }

                        if (ebook != null)
                        {
                            // The downloaded view model carries every parsed section, so chapter
                            // moves never need the network.
                            CurrentEbookViewModel = new EBookViewModel
                            {
                                HasToC = CurrentEbook.HasToC,
                                Authors = new ObservableCollection<string>(ebook.Authors),
                                ContentSections = ebook.ContentElements,
                                FilePath = filePath,
                                Title = ebook.Title,
                                IsDownloaded = true,
                                Images = ebook.Images,
                                SectionList = new List<EbookSection>(ebook.Sections.Select(x => new EbookSection
                                {
                                    ContentId = x.ContentId,
                                    StartCharacterCount = x.CharacterCountStart,
                                    CharacterCount = x.CharacterCountLength,
                                })),
                                NavigationItems = ebook.NavigationItems != null ? new ObservableCollection<EBookNavigationItemViewModel>(ebook.NavigationItems.Select(x => new EBookNavigationItemViewModel(x)).ToList()) : new ObservableCollection<EBookNavigationItemViewModel>(),
                                TotalCharacterCount = ebook.BookCharacterCount,
                            };

                            // Without saved progress the first content element is shown.
                            if (lastReadingProgress == null)
                            {
                                CurrentLoadedContent = CurrentEbookViewModel.ContentSections.First();
                                CurrentLoadedSection = CurrentEbookViewModel.SectionList?.FirstOrDefault(x => x.ContentId.Equals(CurrentLoadedContent.FilePath, StringComparison.OrdinalIgnoreCase));
                                await LoadContentOnReaderAsync(CurrentLoadedContent?.HtmlContent);
                            }
                            else
                            {
                                // The last segment of the saved chapter is compared with the last
                                // segment of each file path, ignoring case. If nothing matches, the
                                // content is null and nothing is shown.
                                CurrentLoadedContent = ebook.ContentElements?.FirstOrDefault(x => x.FilePath.Split('/').Last().ToLower().Equals(lastReadingProgress?.Chapter?.Split('/').Last().ToLower()));
                                CurrentLoadedSection = CurrentEbookViewModel.SectionList?.FirstOrDefault(x => x.ContentId.Equals(CurrentLoadedContent?.FilePath, StringComparison.OrdinalIgnoreCase));
                                await LoadContentOnReaderAsync(CurrentLoadedContent?.HtmlContent, position: lastReadingProgress.Position);
                            }

                            IsLoadingEbook = false;
                            IsBusy = false;
                        }
                        else
                        {
                            IsLoadingEbook = false;
                            IsBusy = false;
                        }
                    }
                    else
                    {
                        // The streamed path fetches only metadata first: section list, character
                        // counts and navigation items.
                        var ebookMetadata = await ebookStreamService.GetEbookMetadataAsync(CurrentEbook.Id, CurrentEbook.BookFileUri);

                        if (ebookMetadata != null)
                        {
                            CurrentEbookViewModel = new EBookViewModel
                            {
                                HasToC = CurrentEbook.HasToC,
                                Authors = new ObservableCollection<string>(ebookMetadata.Authors),
                                Title = ebookMetadata.Title,
                                NavigationItems = CurrentEbook.HasToC && ebookMetadata.NavigationItems != null ?
                                new ObservableCollection<EBookNavigationItemViewModel>(ebookMetadata.NavigationItems
                                .Select(n => new EBookNavigationItemViewModel(n)))
                                :
                                new ObservableCollection<EBookNavigationItemViewModel>(),
                                TotalCharacterCount = ebookMetadata.TotalCharacterCount,
                                SectionList = new List<EbookSection>(ebookMetadata.SectionDetails.Select(x => new EbookSection
                                {
                                    ContentId = x.FilePath,
                                    StartCharacterCount = x.CharacterCountStart,
                                    CharacterCount = x.Length
                                }))

                            };

                        }

                        // A null metadata result leaves CurrentEbookViewModel unassigned; any
                        // exception from the reads below is caught and reported by the outer
                        // handler.
                        if (lastReadingProgress == null)
                        {
                            var ebookSection = await ebookStreamService.GetEbookSectionAsync(CurrentEbook.Id, CurrentEbook.BookFileUri, CurrentEbookViewModel.SectionList.FirstOrDefault().ContentId);

                            if (ebookSection != null)
                            {
                                CurrentLoadedContent = ebookSection;
                                CurrentLoadedSection = CurrentEbookViewModel.SectionList?.FirstOrDefault(x => x.ContentId.Equals(CurrentLoadedContent.FilePath, StringComparison.OrdinalIgnoreCase));
                                await LoadContentOnReaderAsync(CurrentLoadedContent?.HtmlContent);
                            }
                        }
                        else
                        {
                            // The saved chapter is matched by lowercased last path segment; if
                            // none matches, the first section is loaded instead.
                            var section = CurrentEbookViewModel.SectionList?.FirstOrDefault(x => x.ContentId.Split('/').Last().ToLower().Equals(lastReadingProgress.Chapter.Split('/').Last().ToLower())) ?? CurrentEbookViewModel.SectionList?.FirstOrDefault();
                            var ebookSection = await ebookStreamService.GetEbookSectionAsync(CurrentEbook.Id, CurrentEbook.BookFileUri, section.ContentId);

                            if (ebookSection != null)
                            {
                                CurrentLoadedContent = ebookSection;
                                CurrentLoadedSection = CurrentEbookViewModel.SectionList?.FirstOrDefault(x => x.ContentId.Equals(CurrentLoadedContent.FilePath, StringComparison.OrdinalIgnoreCase));
                                await LoadContentOnReaderAsync(CurrentLoadedContent?.HtmlContent, position: lastReadingProgress.Position, marker: string.Empty);
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    await crashReportingService.TrackErrorAsync(exception, new Dictionary<string, string>());
                }
                finally
                {
                    // The flags are cleared whether loading worked or failed, so the navigation
                    // commands become available again.
                    IsBusy = false;
                    IsLoadingEbook = false;
                }


                // Sent after every attempt, including failed ones, so the view can stop its
                // loading indicator.
                MessagingCenter.Send(this, "ContentLoadingCompleted");
            }
            else
            {
                // A book without an Id is only logged, and no loading messages are sent.
                await analyticsService.TrackEventAsync("navigation_parameter_error", new Dictionary<string, string> { { "Error_Type", "missing book id" } });
            }

        }
        /// <summary>
        /// Opens a link from the book in the system browser; only OpenUrl values with a non-empty
        /// Url are used.
        /// </summary>
        private async Task OpenUrlAsync(object param)
        {
            if (param is OpenUrl openUrl)
            {
                if (!string.IsNullOrEmpty(openUrl.Url))
                {
                    try
                    {
                        // A malformed address makes the Uri constructor throw, and that exception
                        // is reported with the address instead of being passed on.
                        await Launcher.OpenAsync(new Uri(openUrl.Url));
                    }
                    catch (Exception ex)
                    {

                        await crashReportingService.TrackErrorAsync(ex, new Dictionary<string, string> { { "Description", $"Failed to open url in default browser for: {openUrl.Url}." } });
                    }
                }
            }
        }
        /// <summary>
        /// Saves locally, then remotely. Remote failures are only reported. Without a status, it
        /// follows the percentage.
        /// </summary>
        private async Task SaveReadinProgressAsync(string status = null)
        {
            // Returns quietly until content is loaded and the view has reported a page, so
            // progress is never saved before the first page change.
            if (CurrentLoadedContent == null || CurrentPageDetail == null)
            {
                return;
            }

            var progress = new ReadingProgress
            {
                BookId = CurrentEbook.Id,
                Chapter = CurrentLoadedContent.FilePath,
                LastSync = DateTime.Now,
                Position = CurrentPageDetail != null ? CurrentPageDetail.Position : 0,
                Status = status ?? (ReadingProgressPercentage < 99 ? "InProgress" : "Completed")
            };

            // The local save is not wrapped, so a failure there skips the remote save and reaches
            // the caller.
            await ebookShelfRepoService.SaveProgressAsync(progress).ConfigureAwait(false);
            try
            {
                await readingProgService.SaveProgressAsync(progress).ConfigureAwait(false);
            }
            catch (Exception ex)
            {

                await crashReportingService.TrackErrorAsync(ex);
            }

        }
        /// <summary>
        /// Searches navigation items depth-first for one whose FilePath equals the key exactly,
        /// with case counting, and returns the first match or null.
        /// </summary>
        private EBookNavigationItemViewModel SearchNavigationItem(IEnumerable<EBookNavigationItemViewModel> navigationItemList, string key)
        {
            if (navigationItemList == null || !navigationItemList.Any())
            {
                return null;
            }

            // Each level is checked before descending, so a match at the top level wins over a
            // nested one with the same path.
            var targetItem = navigationItemList.FirstOrDefault(item => item.FilePath.Equals(key));
            if (targetItem == null)
            {
                // Children are searched in list order, and the search stops at the first branch
                // that finds a match.
                foreach (var item in navigationItemList)
                {
                    var childItems = item.NestedItems?.ToList();
                    targetItem = SearchNavigationItem(childItems, key);
                    if (targetItem != null)
                    {
                        break;
                    }
                }
            }
            return targetItem;
        }
        /// <summary>
        /// Flips header and footer visibility on each tap of the reading area.
        /// </summary>
        private void ToggleInfoPanels() => IsHeaderAndFooterOpen = !IsHeaderAndFooterOpen;
        /// <summary>
        /// A null argument does nothing; opening the table of contents hides the header and footer,
        /// and closing it shows them again.
        /// </summary>
        private void ToggleTocPanel(bool? open)
        {
            if (!open.HasValue) { return; }

            MessagingCenter.Send<ViewModelBase, bool>(this, "ToggleBookReaderToC", open.Value);
            IsHeaderAndFooterOpen = !open.Value;
        }
    }
}
