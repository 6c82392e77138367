namespace TalveVio.Mobile.ViewModels
{
    public class BookReviewViewModel : BindableViewModel
    {
        /// <summary>
        /// Null means no rating value. RatingCount is stored in the field named review.
        /// </summary>
        private double? rating;
        private int review;

        public double? Rating
        {
            get => rating;
            set => SetProperty(ref rating, value);
        }

        public int RatingCount
        {
            get => review;
            set => SetProperty(ref review, value);
        }
    }
}
