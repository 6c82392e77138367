/*
 * Implements the shelf store with two concurrent dictionaries keyed by book id; every call returns
 * a task that has already completed. Nothing is written to disk. Saved objects are held by
 * reference rather than serialized as in EBookShelfDatabase, so later changes to a saved
 * BookShelfItem show on the next read.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalveVio.Mobile.Models;

namespace TalveVio.Mobile.Services
{
    /// <summary>
    /// Keeps the shelf and progress in memory only, so they last as long as the app runs.
    /// </summary>
    internal class MemoryBookShelfLocalStore : IBookShelfLocalStore
    {
        private readonly ConcurrentDictionary<string, BookShelfItem> books = new ConcurrentDictionary<string, BookShelfItem>();
        private readonly ConcurrentDictionary<string, ReadingProgress> progresses = new ConcurrentDictionary<string, ReadingProgress>();

        public Task<IEnumerable<ReadingProgress>> GetAllProgressAsync()
        {
            // Returns a snapshot list, so callers can enumerate it while saves continue.
            return Task.FromResult<IEnumerable<ReadingProgress>>(progresses.Values.ToList());
        }

        public Task<BookShelfItem> GetBookAsync(string bookId)
        {
            // ConcurrentDictionary rejects null keys, so a null id is answered with null up front.
            return Task.FromResult(bookId != null && books.TryGetValue(bookId, out var book) ? book : null);
        }

        public Task<ReadingProgress> GetProgressAsync(string bookId)
        {
            return Task.FromResult(bookId != null && progresses.TryGetValue(bookId, out var progress) ? progress : null);
        }

        public Task ResetBooksAsync()
        {
            books.Clear();
            return Task.CompletedTask;
        }

        public Task ResetProgressAsync()
        {
            progresses.Clear();
            return Task.CompletedTask;
        }

        public Task SaveBooksAsync(IEnumerable<BookShelfItem> books)
        {
            foreach (var book in books)
            {
                // The last write wins for a repeated Id; a null Id throws ArgumentNullException.
                this.books[book.Id] = book;
            }
            return Task.CompletedTask;
        }

        public Task SaveProgressAsync(IEnumerable<ReadingProgress> progresses)
        {
            foreach (var progress in progresses)
            {
                this.progresses[progress.BookId] = progress;
            }
            return Task.CompletedTask;
        }
    }
}
