// Stand-in for the app's REST API and blob storage (not the real backend): the blob container
// (named by the catalogue's BookFileContainerName). Each book's file is built once from the
// catalogue and kept in memory.
using System.Collections.Concurrent;

namespace BookServer
{
    public class BookFiles
    {
        private readonly ConcurrentDictionary<string, byte[]> audioFiles = new ConcurrentDictionary<string, byte[]>();
        private readonly ConcurrentDictionary<string, EpubFile> epubFiles = new ConcurrentDictionary<string, EpubFile>();
        private readonly ServerState state;

        public BookFiles(ServerState state)
        {
            this.state = state;
        }

        public EpubFile Epub(Book book)
        {
            return epubFiles.GetOrAdd(book.Id, _ => EpubWriter.Build(book, state.AuthorNames(book)));
        }

        public byte[] Bytes(Book book)
        {
            return book.BookType == BookType.Audio ? audioFiles.GetOrAdd(book.Id, _ => Mp4Writer.Build(book.Chapters)) : Epub(book).Bytes;
        }

        /// <summary>
        /// An audiobook's free sample: its first chapter.
        /// </summary>
        public byte[] AudioSample(Book book)
        {
            return audioFiles.GetOrAdd(book.Id + "-sample", _ => Mp4Writer.Build(book.Chapters.Take(1).ToList()));
        }

        public static string ContentType(Book book)
        {
            return book.BookType == BookType.Audio ? "audio/mp4" : "application/epub+zip";
        }
    }
}
