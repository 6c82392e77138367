/*
 * Declares asynchronous calls for a user's book shelf: add a free book by id, check whether a book
 * is there, fetch one shelf item, and list all items.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalveVio.Mobile.Models;

namespace TalveVio.Mobile.Services.Remote
{
    public interface IBookShelfService
    {
        Task<bool> AddFreeBookToShelfAsync(string bookId);

        Task<bool> CheckBookInUserShelfAsync(string bookId);

        Task<BookShelfItem> GetBookDetailByIdAsync(string bookId);

        Task<IEnumerable<BookShelfItem>> GetBookShelfAsync();
    }
}
