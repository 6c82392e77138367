/*
 * Answers shelf and progress questions by forwarding each call to a single local store, obtained
 * once from the factory. It adds little logic of its own. Null lists become empty before saving, a
 * single progress is wrapped in an array, and clearing removes books before progress.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalveVio.Mobile.Models;

namespace TalveVio.Mobile.Services
{
    /// <summary>
    /// The shelf and reading progress as last synced to this device. The store lists use it to
    /// tell owned books from the rest, and the readers to resume where the user left off.
    /// </summary>
    public class EBookShelfRepositoryService : IEBookShelfRepositoryService
    {
        private readonly IBookShelfLocalStore localStore;

        public EBookShelfRepositoryService(IBookShelfLocalStoreFactory bookShelfLocalStoreFactory)
        {
            // Passes false for UseInMemoryBookShelfStore. The store returned here then serves
            // every call for the lifetime of this instance.
            this.localStore = bookShelfLocalStoreFactory.Create(false);
        }

        public async Task<bool> CheckBookExistsInShelfAsync(string bookId)
        {
            // True exactly when the store returns a book for this id.
            return await localStore.GetBookAsync(bookId).ConfigureAwait(false) != null;
        }

        public async Task ClearAllLocalData()
        {
            // The two resets run in sequence: if clearing books throws, progress is left
            // untouched.
            await localStore.ResetBooksAsync().ConfigureAwait(false);
            await localStore.ResetProgressAsync().ConfigureAwait(false);
        }

        public Task<IEnumerable<ReadingProgress>> GetAllReadingProgressForUserAsync()
        {
            return localStore.GetAllProgressAsync();
        }

        public Task<ReadingProgress> GetReadingProgressForBookAsync(string bookId)
        {
            return localStore.GetProgressAsync(bookId);
        }

        public Task<BookShelfItem> LoadBookInfoByIdAsync(string bookId)
        {
            return localStore.GetBookAsync(bookId);
        }

        public Task ResetBookShelfAsync()
        {
            return localStore.ResetBooksAsync();
        }

        public Task ResetProgressDbAsync()
        {
            return localStore.ResetProgressAsync();
        }

        public Task SaveAllEbookInfoAsync(IEnumerable<BookShelfItem> books)
        {
            // A null list is saved as nothing instead of failing in the store's loop.
            return localStore.SaveBooksAsync(books ?? Enumerable.Empty<BookShelfItem>());
        }

        public Task SaveAllProgressAsync(IEnumerable<ReadingProgress> progresses)
        {
            return localStore.SaveProgressAsync(progresses ?? Enumerable.Empty<ReadingProgress>());
        }

        public Task SaveProgressAsync(ReadingProgress progress)
        {
            return localStore.SaveProgressAsync(new[] { progress });
        }
    }
}
