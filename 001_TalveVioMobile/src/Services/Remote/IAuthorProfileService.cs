/*
 * Looks up author profiles, either all at once or page by page. It also gets the top authors, the
 * author linked to the signed-in user, and sales reports for an author's listed books.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalveVio.Mobile.Models;

namespace TalveVio.Mobile.Services.Remote
{
    public interface IAuthorProfileService
    {
        Task<IEnumerable<AuthorProfile>> GetAllAuthorsAsync();

        Task<IEnumerable<AuthorProfile>> GetAllAuthorsAsync(uint currentPage, uint pageSize);

        Task<string> GetAuthorIdForLoggedInUser();

        Task<AuthorProfile> GetAuthorProfileByIdAsync(string authorId);

        Task<IEnumerable<SalesReport>> GetSalesReportforAuthor(string authorId, IEnumerable<string> bookIdList);

        Task<IEnumerable<AuthorProfile>> GetTopAuthorsAsync();
    }
}
