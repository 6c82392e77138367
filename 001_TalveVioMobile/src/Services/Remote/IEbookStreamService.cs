/*
 * Declares asynchronous reads of book content: EPUB metadata and single sections by book id and
 * file URI, and samples for e-books and audio books.
 */
using System.Threading.Tasks;
using TalveVio.Mobile.Models;

namespace TalveVio.Mobile.Services.Remote
{
    public interface IEbookStreamService
    {
        Task<EPubBookMetadata> GetEbookMetadataAsync(string bookId, string fileUri);

        Task<EpubContentElement> GetEbookSectionAsync(string bookId, string fileUri, string sectionId);

        Task<AudioBookSampleResponse> GetSampleForAudioBookAsync(string audioBookId);

        Task<EBookSample> GetSampleForEBookAsync(string bookId);
    }
}
