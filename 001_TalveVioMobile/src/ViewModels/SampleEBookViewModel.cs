/*
 * Shows a free sample of a store book in a reader view. Arrival fetches the sample through
 * IEbookStreamService and loads the first section listed in its SectionMetas. Section HTML is sent
 * to the view as a "LoadContentOnReader" message. The next and previous commands move through
 * SectionMetas from the path of the section last loaded. The view also keeps the screen on, may
 * force landscape, and auto-hides the header and footer with a ten-second timer. Leaving by back
 * undoes the orientation change and stops that timer.
 */
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Resx;
using TalveVio.Mobile.Services;
using TalveVio.Mobile.Services.Remote;
using Acr.UserDialogs;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalveVio.Mobile.ViewModels
{
    internal class SampleEBookViewModel : ViewModelBase, INavigationAware
    {
        private readonly IAnalyticsService analyticsService;
        private readonly ICrashReportingService crashReportingService;
        private readonly IEbookStreamService ebookStreamService;
        private readonly INavigationService navigationService;
        private readonly IUserDialogs userDialog;
        /// <summary>
        /// Path of the section last sent to the reader, set only in LoadSectionOnReader. While it
        /// is null, the next and previous commands find index -1.
        /// </summary>
        private string CurrentConentFilePath;
        private BookStoreItemViewModel currentEbook;
        private bool isHeaderandFooterOpen;
        private bool IsKeepScreenOnEnabled;
        /// <summary>
        /// True only when this page itself turned a portrait screen into landscape, so
        /// OnNavigatedFrom reverts only its own change.
        /// </summary>
        private bool isLandscapeModeForced;
        private bool isLoadingEbook;
        private ICommand loadNextChapterCommand;
        private ICommand loadPrevChapterCommand;
        /// <summary>
        /// Shared by the timer callback, TogglePanels and OnNavigatedFrom. When false, the timer
        /// stops at its next tick.
        /// </summary>
        private bool overlayDismissTimerAlive;
        private ICommand panelToggleCommand;

        public SampleEBookViewModel(INavigationService navigationService,
            IEbookStreamService ebookStreamService,
            IAnalyticsService analyticsService,
            ICrashReportingService crashReportingService,
            IUserDialogs userDialog
            )
            : base(crashReportingService, analyticsService, navigationService)
        {
            this.navigationService = navigationService;
            this.ebookStreamService = ebookStreamService;
            this.analyticsService = analyticsService;
            this.crashReportingService = crashReportingService;
            this.userDialog = userDialog;
        }

        public BookStoreItemViewModel CurrentEbook
        {
            get => currentEbook;
            set => SetProperty(ref currentEbook, value);
        }

        /// <summary>
        /// Null until a sample has been fetched; the chapter commands return early while it is
        /// null.
        /// </summary>
        public EBookSample CurrentEbookSample { get; set; }

        public bool IsHeaderAndFooterOpen
        {
            get => isHeaderandFooterOpen;
            set => SetProperty(ref isHeaderandFooterOpen, value);
        }

        public bool IsLoadingEbook
        {
            get => isLoadingEbook;
            set => SetProperty(ref isLoadingEbook, value);
        }

        public ICommand LoadNextChapterCommand =>
                    loadNextChapterCommand ?? (loadNextChapterCommand = new Command(async () => await LoadNextChapterAsync()));

        public ICommand LoadPrevChapterCommand =>
            loadPrevChapterCommand ?? (loadPrevChapterCommand = new Command(async () => await LoadPrevChapterAsync()));

        public ICommand PanelToggleCommand =>
            panelToggleCommand ?? (panelToggleCommand = new Command(() => TogglePanels()));

        /// <summary>
        /// Landscape is switched off only when leaving by back and only if this page forced it. A
        /// landscape the user already had, or a page pushed on top, keeps its orientation. Leaving by
        /// back also ends the overlay timer at its next tick.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            if (parameters?.GetNavigationMode() == NavigationMode.Back)
            {
                overlayDismissTimerAlive = false;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                if (!IsKeepScreenOnEnabled)
                {
                    DeviceDisplay.KeepScreenOn = false;
                }
                // The orientation message is sent only when leaving by back, the screen is still
                // landscape, and this page forced it.
                if (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape && isLandscapeModeForced && parameters.GetNavigationMode() == NavigationMode.Back)
                {
                    MessagingCenter.Send<ViewModelBase>(this, "SetLandscapeModeOff");
                }
            });
        }

        /// <summary>
        /// Every path below still reaches the timer setup, except the early back return and the
        /// null-parameter return.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            // The header and footer are shown on every arrival, then hidden later by the timer.
            IsHeaderAndFooterOpen = true;

            // Returning from a page on top: content is already loaded, so no reload and no new
            // overlay timer, but the screen is kept on again.
            if (parameters?.GetNavigationMode() == NavigationMode.Back)
            {
                IsBusy = false;
                DeviceDisplay.KeepScreenOn = true;

                return;
            }

            if (parameters == null)
            {
                await crashReportingService.TrackErrorAsync(new Exception("Parameter is null while navigating to SampleEBookReader."));
                await navigationService.GoBackAsync();

                return;
            }

            // Both values are required. The sample is fetched by selectedBook.Id, while the sample
            // id appears only in the error text.
            string eBookSampleId = parameters?.GetValue<string>("selectedSampleId");
            var selectedEBook = parameters?.GetValue<BookStoreItemViewModel>("selectedBook");

            if (!string.IsNullOrWhiteSpace(eBookSampleId) && selectedEBook != null)
            {
                // Posted without waiting, so the fetch starts before the orientation change or
                // screen-on setting has necessarily taken effect.
                Device.BeginInvokeOnMainThread(() =>
                {
                    DeviceDisplay.KeepScreenOn = true;
                    if (selectedEBook.ForceLandscapeMode)
                    {
                        if (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait)
                        {
                            MessagingCenter.Send<ViewModelBase>(this, "SetLandscapeModeOn");
                            isLandscapeModeForced = true;
                        }
                    }
                });

                try
                {
                    IsLoadingEbook = true;
                    CurrentEbookSample = await ebookStreamService.GetSampleForEBookAsync(selectedEBook.Id);

                    // Throwing here routes a missing sample into the catch below, which logs it,
                    // shows the failure message and goes back.
                    if (CurrentEbookSample == null || CurrentEbookSample.SampleContents == null)
                    {
                        throw new Exception($"API returned null or empty sample for id: {eBookSampleId}");
                    }

                    // An empty SectionMetas throws here. If no content has the first section's
                    // exact path, Find returns null and LoadSectionOnReader fails on it. Either
                    // way control ends in the catch below.
                    SectionMeta firstSection = CurrentEbookSample.SampleMetadata.SectionMetas[0];
                    EBookSampleContent currentSampleSection = CurrentEbookSample.SampleContents.Find(x => x.FilePath == firstSection.FilePath);

                    // The loading message is therefore sent from a thread-pool thread, not the
                    // main thread.
                    await Task.Run(() =>
                    {
                        LoadSectionOnReader(currentSampleSection);
                    });

                    // Sent only after the first section's content message, so the view receives
                    // the HTML first.
                    MessagingCenter.Send(this, "ContentLoadingCompleted");
                    IsLoadingEbook = false;
                }
                catch (Exception ex)
                {
                    await crashReportingService.TrackErrorAsync(ex);
                    await ShowMessage(AppResources.sample_ebook_failed, () =>
                    {
                        // Navigation back is run on the main thread from the message callback.
                        MainThread.InvokeOnMainThreadAsync(async () => { await navigationService.GoBackAsync(); });
                    });
                }
                finally
                {
                    IsLoadingEbook = false;
                }
            }
            else
            {
                await ShowMessage(AppResources.sample_ebook_failed, () =>
                {
                    MainThread.InvokeOnMainThreadAsync(async () => { await navigationService.GoBackAsync(); });
                });
            }

            // Set after loading, including on the failure paths, so the end-of-sample message can
            // later read IsFree.
            if (selectedEBook != null)
            {
                CurrentEbook = selectedEBook;
            }

            // Xamarin.Forms repeats the callback every ten seconds while it returns true. The flag
            // is set just below, before the first tick ten seconds later, so the first tick hides
            // the panels. Clearing the flag makes the timer stop at the following tick.
            Device.StartTimer(TimeSpan.FromSeconds(10), () =>
                {
                    // The flag is checked again inside the task, so a toggle or exit between the
                    // tick and the task keeps the panels as they are.
                    Task.Run(() =>
                    {
                        if (overlayDismissTimerAlive)
                        {
                            IsHeaderAndFooterOpen = false;
                        }
                    });

                    return overlayDismissTimerAlive;
                }
            );

            overlayDismissTimerAlive = true;
        }

        async Task GoBackAsync()
        {
            await navigationService.GoBackAsync();
        }

        private async Task LoadNextChapterAsync()
        {
            if (CurrentEbookSample == null)
            {
                return;
            }

            if (CurrentEbookSample.SampleContents != null)
            {
                // Order comes from SectionMetas, and the upper bound is the smaller of the two
                // counts. With 3 contents and 3 sections, index 1 loads index 2, while index 2 or
                // -1 shows the end-of-sample message.
                int currentSectionIndex = CurrentEbookSample.SampleMetadata.SectionMetas.FindIndex(x => x.FilePath == CurrentConentFilePath);

                if (currentSectionIndex < CurrentEbookSample.SampleContents.Count - 1 && currentSectionIndex < CurrentEbookSample.SampleMetadata.SectionMetas.Count - 1 && currentSectionIndex >= 0)
                {
                    try
                    {
                        SectionMeta nextSectionToLoad = CurrentEbookSample.SampleMetadata.SectionMetas[(currentSectionIndex + 1)];
                        EBookSampleContent nextSampleContent = CurrentEbookSample.SampleContents.Find(x => x.FilePath == nextSectionToLoad.FilePath);

                        // A section listed in SectionMetas with no matching content is treated as
                        // the end of the sample.
                        if (nextSampleContent != null)
                        {
                            await Task.Run(() =>
                            {
                                LoadSectionOnReader(nextSampleContent);
                            });
                            MessagingCenter.Send(this, "NewChapterLoaded");
                        }
                        else
                        {
                            // No more chapter...
                            await ShowMessage(AppResources.sample_ebook_eoo, () =>
                            {
                                // GoBackAsync is started from the dialog callback but not awaited.
                                navigationService.GoBackAsync();
                            }, AppResources.sample_ebook_eco_title);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure is only logged with a View tag; the reader stays on the
                        // current section.
                        await crashReportingService.TrackErrorAsync(ex, new Dictionary<string, string> { { "View", nameof(EbookReaderViewModel) } });
                    }
                }
                else
                {
                    // Free books get a different end-of-sample text from paid ones.
                    await ShowMessage(currentEbook.IsFree ? AppResources.sample_ebook_eoo_free : AppResources.sample_ebook_eoo, () =>
                    {
                        navigationService.GoBackAsync();
                    }, AppResources.sample_ebook_eco_title);
                }
            }
        }

        private async Task LoadPrevChapterAsync()
        {
            if (CurrentEbookSample == null)
            {
                return;
            }

            if (CurrentEbookSample.SampleContents != null)
            {
                // Index 0 or -1 does nothing: going back from the first or an unknown section
                // shows no message.
                int currentSectionIndex = CurrentEbookSample.SampleMetadata.SectionMetas.FindIndex(x => x.FilePath == CurrentConentFilePath);

                if (currentSectionIndex <= CurrentEbookSample.SampleContents.Count - 1 && currentSectionIndex > 0)
                {
                    try
                    {
                        SectionMeta prevSectionToLoad = CurrentEbookSample.SampleMetadata.SectionMetas[(currentSectionIndex - 1)];
                        EBookSampleContent prevSampleContent = CurrentEbookSample.SampleContents.Find(x => x.FilePath == prevSectionToLoad.FilePath);

                        if (prevSampleContent != null)
                        {
                            await Task.Run(() =>
                            {
                                // Passes lastPage true, which reaches the view as IsLastPage;
                                // moving forward passes false.
                                LoadSectionOnReader(prevSampleContent, true);
                            });
                            MessagingCenter.Send(this, "NewChapterLoaded");
                        }
                    }
                    catch (Exception ex)
                    {
                        await crashReportingService.TrackErrorAsync(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Every caller here runs this on a thread-pool thread and leaves marker and position at ""
        /// and 0. The path is recorded before the message is sent, so the chapter commands see the
        /// new section.
        /// </summary>
        private void LoadSectionOnReader(EBookSampleContent section, bool lastPage = false, string marker = "", int position = 0)
        {
            CurrentConentFilePath = section.FilePath;
            MessagingCenter.Send(this, "LoadContentOnReader", new EBookSectionData() { Html = section.HtmlContent, IsLastPage = lastPage, Marker = marker, Position = position });
        }
        /// <summary>
        /// Hiding the panels by hand also lets the timer stop at its next tick. Showing them sets
        /// the flag but does not start a new timer.
        /// </summary>
        private void TogglePanels()
        {
            IsHeaderAndFooterOpen = !IsHeaderAndFooterOpen;
            overlayDismissTimerAlive = IsHeaderAndFooterOpen;
        }
    }
}
