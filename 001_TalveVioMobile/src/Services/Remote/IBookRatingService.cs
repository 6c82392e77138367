/*
 * Declares two asynchronous remote calls: one lists review details for an id, the other saves a
 * rating and reports success.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalveVio.Mobile.Models;

namespace TalveVio.Mobile.Services.Remote
{
    internal interface IBookRatingService
    {
        Task<IEnumerable<ReviewDetail>> GetAllRatingAsync(string id);

        Task<bool> SaveRatingAsync(BookRating rating);
    }
}
