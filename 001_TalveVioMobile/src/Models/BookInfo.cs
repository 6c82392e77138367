using System;
using System.Collections.Generic;

namespace TalveVio.Mobile.Models
{
    /// <summary>
    /// A store book as the store, search and author endpoints send it. Author and AuthorId
    /// are filled in by the client from the first entry of Authors.
    /// </summary>
    public class BookInfo
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string SubTitle { get; set; }

        public string Summary { get; set; }

        public IEnumerable<Person> Authors { get; set; }

        public string Author { get; set; }

        public string AuthorId { get; set; }

        public IEnumerable<string> Subjects { get; set; }

        public IEnumerable<PriceInfo> PriceInfos { get; set; }

        public bool IsFree { get; set; }

        public string BookFileUri { get; set; }

        public string CoverImageFileUri { get; set; }

        public DateTime CreatedDate { get; set; }

        public bool ForceLandscapeMode { get; set; }

        public string Language { get; set; }

        public string PublishedDate { get; set; }

        public string Publisher { get; set; }

        public BookType BookType { get; set; }
    }
}
