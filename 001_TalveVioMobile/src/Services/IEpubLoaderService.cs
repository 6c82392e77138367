/*
 * Loads an EPUB book, or only its metadata, from a file path or from an open stream.
 */
using System.IO;
using TalveVio.Mobile.Models;

namespace TalveVio.Mobile.Services
{
    public interface IEpubLoaderService
    {
        EPubBook LoadEBookFromFile(string filePath);

        EPubBook LoadEBookFromStream(Stream fileStream);

        EPubBookMeta LoadEBookMetaFromFile(string filePath);

        EPubBookMeta LoadEBookMetaFromStream(Stream stream);
    }
}
