/*
 * Backs a Prism dialog in which the reader gives a book a rating value and a written review. When
 * the dialog opens, it loads the book whose id arrives as "selectedBook". Submitting sends a
 * BookRating to the rating service and closes the dialog with a "success" flag, while cancelling
 * closes it with null parameters. The submit command is enabled only while a positive rating and a
 * non-blank review are both set, and it is re-checked whenever either property changes.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Navigation.Xaml;
using Prism.Services.Dialogs;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Services;
using TalveVio.Mobile.Services.Remote;
using System.Threading.Tasks;

namespace TalveVio.Mobile.ViewModels
{
    class RateBookViewModel : ViewModelBase, IDialogAware
    {
        private readonly IBookRatingService bookRatingService;
        private readonly IEBookShelfRepositoryService bookShelfRepoService;
        private readonly ICrashReportingService crashReportService;

        private readonly ILocalCacheService localCacheService;
        private Command cancelRatingCommand;
        /// <summary>
        /// Holds the raw record loaded by id, and CurrentEbook wraps it. It is refreshed on each
        /// open, but CurrentEbook is rebuilt only when it is still null.
        /// </summary>
        private BookShelfItem currentBookInfo;
        private ShelfItemViewModel currentEbook;

        private bool isReviewSubmitted;

        /// <summary>
        /// Stays null until the user picks a value. CanSubmitRating treats null and 0 alike, as no
        /// rating.
        /// </summary>
        private double? ratingValue;

        private string reviewComment;
        private Command submitRatingCommand;

        public RateBookViewModel(ICrashReportingService crashReportService,
                                 IAnalyticsService analyticsService,
                                 INavigationService navigationService,
                                 IEBookShelfRepositoryService bookShelfRepoService,
                                 ILocalCacheService localCacheService,
                                 IBookRatingService bookRatingService) :
            base(crashReportService, analyticsService, navigationService)
        {
            this.crashReportService = crashReportService;
            this.bookShelfRepoService = bookShelfRepoService;
            this.localCacheService = localCacheService;
            this.bookRatingService = bookRatingService;
        }

        /// <summary>
        /// The Prism dialog service listens to this event to close the dialog, and the parameters
        /// passed here become the caller's dialog result.
        /// </summary>
        public event Action<IDialogParameters> RequestClose;

        public ICommand CancelRatingCommand => cancelRatingCommand ?? (cancelRatingCommand = new Command(CancelRating));

        public ShelfItemViewModel CurrentEbook
        {
            get => currentEbook;
            set => SetProperty(ref currentEbook, value);
        }

        public bool IsReviewSubmitted
        {
            get => isReviewSubmitted;
            set => SetProperty(ref isReviewSubmitted, value);
        }

        public double? RatingValue
        {
            get => ratingValue;
            set
            {
                // SetProperty returns true only on a real change, so the submit button is
                // re-evaluated only when the rating actually moves.
                if (SetProperty(ref ratingValue, value))
                {
                    (SubmitRatingCommand as Command).ChangeCanExecute();
                }
            }
        }

        public string ReviewComment
        {
            get => reviewComment;
            set
            {
                if (SetProperty(ref reviewComment, value))
                {
                    (SubmitRatingCommand as Command).ChangeCanExecute();
                }
            }
        }

        /// <summary>
        /// Created on first read. The RatingValue and ReviewComment setters read this property, so
        /// the Command exists before ChangeCanExecute is called on it.
        /// </summary>
        public ICommand SubmitRatingCommand => submitRatingCommand ?? (submitRatingCommand = new Command(SubmitRating,
                                                                                                        CanSubmitRating));

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        { }

        public async void OnDialogOpened(IDialogParameters parameters)
        {
            IsBusy = true;

            var bookId = parameters.GetValue<string>("selectedBook");

            // Loads when an id was passed, or when no book is shown yet even if the id is blank.
            // An existing CurrentEbook is kept.
            if (!string.IsNullOrWhiteSpace(bookId) || CurrentEbook is null)
            {
                try
                {
                    currentBookInfo = await bookShelfRepoService.LoadBookInfoByIdAsync(bookId).ConfigureAwait(false);

                    if (CurrentEbook is null)
                    {
                        CurrentEbook = new ShelfItemViewModel(currentBookInfo);
                    }
                }
                catch (Exception ex)
                {
                    // After a failed load, CurrentEbook stays as it was, possibly null, and the
                    // flow still reaches the line that clears IsBusy.
                    await crashReportService.TrackErrorAsync(ex);

                }
            }

            IsBusy = false;
        }

        private void CancelRating()
        {
            // The caller gets no "success" value, so it treats the close as not submitted.
            RequestClose?.Invoke(null);
        }

        private bool CanSubmitRating()
        {
            // For example, rating 3 with review "Great" gives true, while rating 0, or a review of
            // only spaces, gives false.
            return (RatingValue.HasValue && RatingValue.Value > 0) &&
                   !string.IsNullOrWhiteSpace(ReviewComment);
        }

        private async void SubmitRating()
        {
            try
            {
                // Guid.Parse throws for an id that is not a GUID, and Convert.ToInt32 rounds to
                // nearest with ties to even: 3.5 becomes 4 and 2.5 becomes 2.
                var isSucceed = await bookRatingService.SaveRatingAsync(new BookRating
                {
                    BookId = Guid.Parse(CurrentEbook.Id),
                    Rating = Convert.ToInt32(RatingValue),
                    Review = ReviewComment
                });

                // The dialog closes whether the service reports success or not, and the result
                // travels out in the "success" parameter.
                IsReviewSubmitted = isSucceed;

                RequestClose?.Invoke(new DialogParameters { { "success", isSucceed } });
            }
            catch (Exception ex)
            {
                // Save errors are only reported, so the dialog stays open to try again or cancel.
                await crashReportService.TrackErrorAsync(ex);
            }
        }

    }

}
