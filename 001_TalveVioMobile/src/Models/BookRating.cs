using System;

namespace TalveVio.Mobile.Models
{
    /// <summary>
    /// A user's rating and review of a book.
    /// </summary>
    public class BookRating
    {
        public Guid BookId { get; set; }

        public int Rating { get; set; }

        public string Review { get; set; }
    }
}
