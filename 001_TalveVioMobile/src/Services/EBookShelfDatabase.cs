/*
 * Persists the shelf and reading progress in SQLite, one row per book id in each of two tables.
 * The item itself is stored as a JSON column and deserialized again on every read. The constructor
 * makes sure the folder and both tables exist before any query runs. Saves are upserts keyed by
 * book id, so repeated syncs overwrite rows instead of duplicating them, and each row is written
 * as its own statement.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TalveVio.Mobile.Models;
using Newtonsoft.Json;
using SQLite;

namespace TalveVio.Mobile.Services
{
    /// <summary>
    /// Keeps the shelf and progress in the SQLite file at GlobalSetting.BookShelfLocalDbPath. Each
    /// row holds a book id and the item as JSON, so lists such as Authors survive the round trip.
    /// </summary>
    internal class EBookShelfDatabase : IBookShelfLocalStore
    {
        private readonly SQLiteAsyncConnection connection;

        public EBookShelfDatabase()
        {
            // SQLite cannot create the database file inside a folder that does not exist.
            Directory.CreateDirectory(GlobalSetting.Instance.LocalDbsFolder);
            this.connection = new SQLiteAsyncConnection(GlobalSetting.Instance.BookShelfLocalDbPath);
            // Blocks until both tables exist, so methods called right after construction never
            // meet a missing table.
            this.connection.CreateTablesAsync<BookRecord, ProgressRecord>().Wait();
        }

        public async Task<IEnumerable<ReadingProgress>> GetAllProgressAsync()
        {
            var records = await connection.Table<ProgressRecord>().ToListAsync().ConfigureAwait(false);
            // Every row is deserialized into a ReadingProgress; an empty table gives an empty
            // list.
            return records.Select(x => JsonConvert.DeserializeObject<ReadingProgress>(x.Json)).ToList();
        }

        public async Task<BookShelfItem> GetBookAsync(string bookId)
        {
            // Looks up the primary key and returns null, not an exception, when the id is absent.
            var record = await connection.FindAsync<BookRecord>(bookId).ConfigureAwait(false);
            return record == null ? null : JsonConvert.DeserializeObject<BookShelfItem>(record.Json);
        }

        public async Task<ReadingProgress> GetProgressAsync(string bookId)
        {
            var record = await connection.FindAsync<ProgressRecord>(bookId).ConfigureAwait(false);
            return record == null ? null : JsonConvert.DeserializeObject<ReadingProgress>(record.Json);
        }

        public Task ResetBooksAsync()
        {
            return connection.DeleteAllAsync<BookRecord>();
        }

        public Task ResetProgressAsync()
        {
            return connection.DeleteAllAsync<ProgressRecord>();
        }

        public async Task SaveBooksAsync(IEnumerable<BookShelfItem> books)
        {
            foreach (var book in books)
            {
                // Replaces any row with the same Id, so saving book b1 twice leaves one row
                // holding the later JSON. A failure partway through leaves the earlier books
                // saved.
                await connection.InsertOrReplaceAsync(new BookRecord { Id = book.Id, Json = JsonConvert.SerializeObject(book) }).ConfigureAwait(false);
            }
        }

        public async Task SaveProgressAsync(IEnumerable<ReadingProgress> progresses)
        {
            foreach (var progress in progresses)
            {
                // Keyed by BookId, so each book keeps only its latest progress.
                await connection.InsertOrReplaceAsync(new ProgressRecord { Id = progress.BookId, Json = JsonConvert.SerializeObject(progress) }).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The table names are fixed here, so renaming these classes does not change the schema.
        /// </summary>
        [Table("BookShelfItem")]
        private class BookRecord
        {
            [PrimaryKey]
            public string Id { get; set; }

            public string Json { get; set; }
        }

        [Table("ReadingProgress")]
        private class ProgressRecord
        {
            [PrimaryKey]
            public string Id { get; set; }

            public string Json { get; set; }
        }
    }
}
