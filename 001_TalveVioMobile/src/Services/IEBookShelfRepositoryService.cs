/*
 * Shelf and reading progress as kept on the device: lookups by book id, bulk and single saves, and
 * resets of books, progress or both. Save methods take whole lists for syncs and a single progress
 * for updates made while reading.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalveVio.Mobile.Models;

namespace TalveVio.Mobile.Services
{
    public interface IEBookShelfRepositoryService
    {
        Task<bool> CheckBookExistsInShelfAsync(string bookId);

        Task ClearAllLocalData();

        Task<IEnumerable<ReadingProgress>> GetAllReadingProgressForUserAsync();

        Task<ReadingProgress> GetReadingProgressForBookAsync(string bookId);

        Task<BookShelfItem> LoadBookInfoByIdAsync(string bookId);

        Task ResetBookShelfAsync();

        Task ResetProgressDbAsync();

        Task SaveAllEbookInfoAsync(IEnumerable<BookShelfItem> books);

        Task SaveAllProgressAsync(IEnumerable<ReadingProgress> progresses);

        Task SaveProgressAsync(ReadingProgress progress);
    }
}
