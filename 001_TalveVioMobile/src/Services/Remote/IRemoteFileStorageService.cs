/*
 * Declares one call that turns a stored e-book file URI into a download URI.
 */
using System.Threading.Tasks;

namespace TalveVio.Mobile.Services.Remote
{
    public interface IRemoteFileStorageService
    {
        Task<string> GetEbookFileDownloadUriAsync(string bookFileUri);
    }
}
