/*
 * Wraps one shelf item model for data binding, passing most properties straight through to it. The
 * constructor copies the item's subjects and authors once into new observable collections, so
 * later changes to the model's lists do not show up here. Download flags and reading progress are
 * kept only in this view model and set through the base class's SetProperty.
 */
using TalveVio.Mobile.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TalveVio.Mobile.ViewModels
{
    public class ShelfItemViewModel : BindableViewModel
    {
        /// <summary>
        /// Read on every get by the pass-through properties; they hold no copies.
        /// </summary>
        private readonly BookShelfItem bookShelfItem;

        private bool isAlreadyDownloaded;
        private bool isDownloaded;
        private bool isDownloading;
        private ReadingProgress progress;

        /// <summary>
        /// A null item, or null Subjects or Authors, throws here.
        /// </summary>
        public ShelfItemViewModel(BookShelfItem bookShelfItem)
        {
            this.bookShelfItem = bookShelfItem;
            // Each subject string serves as both Key and DisplayText, so "History" gives Key
            // "History", DisplayText "History".
            Categories = new ObservableCollection<BookCategory>(bookShelfItem.Subjects.Select(x => new BookCategory
            {
                Key = x,
                DisplayText = x
            }));
            Authors = new ObservableCollection<PersonViewModel>(bookShelfItem.Authors.Select(x => new PersonViewModel
            {
                FirstName = x.FirstName,
                LastName = x.LastName,
                Id = x.Id
            }));
        }

        public IList<PersonViewModel> Authors { get; private set; }

        public long BookFileSize => bookShelfItem.BookFileSize;

        public string BookFileUri => bookShelfItem.BookFileUri;

        public BookShelfItem BookInfo => bookShelfItem;

        /// <summary>
        /// Unlike Authors, this setter is public; replacing the list never changes the model's
        /// Subjects.
        /// </summary>
        public IList<BookCategory> Categories { get; set; }

        public string ContentMetaJSON => bookShelfItem.ContentMetaJson;

        public string CoverImageFileUri => bookShelfItem.CoverImageFileUri;

        public System.DateTime CreatedDate => bookShelfItem.CreatedDate;

        public string DashStreamingUri => bookShelfItem.DashStreamingUri;

        public bool HasToC => bookShelfItem.HasToC;

        public string HlsStreamingUri => bookShelfItem.HlsStreamingUri;

        public string Id => bookShelfItem.Id;

        /// <summary>
        /// Nothing here keeps these three flags consistent with one another; callers set each one
        /// separately.
        /// </summary>
        public bool IsAlreadyDownloaded { get => isAlreadyDownloaded; set => SetProperty(ref isAlreadyDownloaded, value, nameof(IsAlreadyDownloaded)); }
        public bool IsDownloaded { get => isDownloaded; set => SetProperty(ref isDownloaded, value, nameof(IsDownloaded)); }
        public bool IsDownloading { get => isDownloading; set => SetProperty(ref isDownloading, value, nameof(IsDownloading)); }

        public string Language => bookShelfItem.Language;

        public ReadingProgress Progress { get => progress; set => SetProperty(ref progress, value, nameof(Progress)); }

        public string PublishedDate => bookShelfItem.PublishedDate;

        public string Publisher => bookShelfItem.Publisher;

        public string SmoothStreamingUri => bookShelfItem.SmoothStreamingUri;

        public string SubTitle => bookShelfItem.SubTitle;

        public string Summary => bookShelfItem.Summary;

        public string Title => bookShelfItem.Title;

        public BookType Type => bookShelfItem.BookType;
    }
}
