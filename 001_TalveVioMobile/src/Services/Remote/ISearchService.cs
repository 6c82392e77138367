/*
 * Declares asynchronous search calls: books for a category, the available search options, and two
 * keyword searches that return book lists.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalveVio.Mobile.Models;

namespace TalveVio.Mobile.Services.Remote
{
    public interface ISearchService
    {
        Task<IEnumerable<BookInfo>> GetBooksForCategoryAsync(string category);

        Task<SearchOptions> GetSearchOptionsAsync();

        Task<IEnumerable<BookInfo>> SearchAsync(string keywords);

        Task<IEnumerable<BookInfo>> SearchBooksByKeywordAsync(string keywords);
    }
}
