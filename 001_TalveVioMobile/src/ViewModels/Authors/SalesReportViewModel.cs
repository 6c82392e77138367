using TalveVio.Mobile.Models;
using TalveVio.Mobile.Resx;

namespace TalveVio.Mobile.ViewModels.Authors
{
    /// <summary>
    /// One row of an author's sales report: the book and how many copies sold.
    /// </summary>
    public class SalesReportViewModel : BindableViewModel
    {
        private BookStoreItemViewModel bookDetail;

        public SalesReportViewModel(SalesReport salesReport)
        {
            BookId = salesReport.BookId;
            FormattedSalesCount = $"{salesReport.SalesCount:N0} {AppResources.author_profile_sold_text}";
        }

        public BookStoreItemViewModel BookDetail
        {
            get => bookDetail;
            set => SetProperty(ref bookDetail, value);
        }

        public string BookId { get; }

        public string FormattedSalesCount { get; }
    }
}
