/*
 * Holds a book's rating and its rating count as bindable properties; through SetProperty, each
 * setter notifies views only when the value actually changes.
 */
namespace TalveVio.Mobile.ViewModels
{
    public class BookReviewViewModel : BindableViewModel
    {
        /// <summary>
        /// Null means no rating value.
        /// </summary>
        private double? rating;
        private int ratingCount;

        public double? Rating
        {
            get => rating;
            set => SetProperty(ref rating, value);
        }

        public int RatingCount
        {
            get => ratingCount;
            set => SetProperty(ref ratingCount, value);
        }
    }
}
