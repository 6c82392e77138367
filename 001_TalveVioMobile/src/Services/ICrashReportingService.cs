/*
 * Reports an exception, with optional string data, for crash tracking.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalveVio.Mobile.Services
{
    public interface ICrashReportingService
    {
        Task TrackErrorAsync(System.Exception ex, IDictionary<string, string> errorDataDictionary = null);
    }
}
