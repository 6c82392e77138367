/*
 * Declares asynchronous queries that return book lists: all books, audio books only, e-books only,
 * free books, new arrivals and top sellers, plus a single book by id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalveVio.Mobile.Models;

namespace TalveVio.Mobile.Services.Remote
{
    public interface IBookStoreService
    {
        Task<IEnumerable<BookInfo>> GetAllBooksAsync();

        Task<IEnumerable<BookInfo>> GetAudioBooksOnlyAsync();

        /// <summary>
        /// These overloads take the page number and page size as unsigned integers, so a negative
        /// value cannot be passed. The implementation decides which page number comes first.
        /// </summary>
        Task<IEnumerable<BookInfo>> GetAudioBooksOnlyAsync(uint currentPage, uint pageSize);

        Task<BookInfo> GetBookByIdAsync(string bookId);

        Task<IEnumerable<BookInfo>> GetBooksAsync(uint currentPage, uint pageSize);

        Task<IEnumerable<BookInfo>> GetEBooksOnlyAsync();

        Task<IEnumerable<BookInfo>> GetEBooksOnlyAsync(uint currentPage, uint pageSize);

        Task<IEnumerable<BookInfo>> GetFreeBooksAsync();

        Task<IEnumerable<BookInfo>> GetFreeBooksAsync(uint currentPage, uint pageSize);

        Task<IEnumerable<BookInfo>> GetNewArrivalsAsync();

        Task<IEnumerable<BookInfo>> GetNewArrivalsAsync(uint currentPage, uint pageSize);

        Task<IEnumerable<BookInfo>> GetTopSellersAsync();
    }
}
