/*
 * Holds the ratings returned for one book id, as read by BookRatingService.
 */
using System.Collections.Generic;

namespace TalveVio.Mobile.Services.Remote
{
    internal class BookRatingResponse
    {
        public string BookId { get; set; }

        public IEnumerable<ReviewDetail> Ratings { get; set; }
    }
}
