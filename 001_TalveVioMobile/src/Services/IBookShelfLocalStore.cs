using System.Collections.Generic;
using System.Threading.Tasks;
using TalveVio.Mobile.Models;

namespace TalveVio.Mobile.Services
{
    /// <summary>
    /// The device's copy of the user's shelf and reading progress, keyed by book id.
    /// </summary>
    public interface IBookShelfLocalStore
    {
        Task<BookShelfItem> GetBookAsync(string bookId);

        Task SaveBooksAsync(IEnumerable<BookShelfItem> books);

        Task ResetBooksAsync();

        Task<ReadingProgress> GetProgressAsync(string bookId);

        Task<IEnumerable<ReadingProgress>> GetAllProgressAsync();

        Task SaveProgressAsync(IEnumerable<ReadingProgress> progresses);

        Task ResetProgressAsync();
    }
}
