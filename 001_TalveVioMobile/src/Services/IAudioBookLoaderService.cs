/*
 * Reads audiobook chapter lists from a file path, a JSON string or a stream; the file and stream
 * forms are asynchronous.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using TalveVio.Mobile.Models;

namespace TalveVio.Mobile.Services
{
    public interface IAudioBookLoaderService
    {
        Task<IEnumerable<AudioBookChapter>> GetAudioBookChaptersFromFileAsync(string filePath);

        IEnumerable<AudioBookChapter> GetAudioBookChaptersFromJSONString(string chaptersJSON);

        Task<IEnumerable<AudioBookChapter>> GetAudioBookChaptersFromStreamAsync(Stream stream);
    }
}
