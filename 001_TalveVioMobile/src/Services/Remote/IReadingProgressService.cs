/*
 * Declares two remote calls: fetch every stored reading-progress record, and save one record while
 * reporting success.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalveVio.Mobile.Models;

namespace TalveVio.Mobile.Services.Remote
{
    public interface IReadingProgressService
    {
        Task<IEnumerable<ReadingProgress>> FetchAllReadingProgressAsync();

        Task<bool> SaveProgressAsync(ReadingProgress progress);
    }
}
