/*
 * Sends exceptions with optional string metadata to App Center Crashes as handled errors, running
 * each report on a thread-pool task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;

namespace TalveVio.Mobile.Services
{
    public class CrashReportingService : ICrashReportingService
    {
        public async Task TrackErrorAsync(System.Exception ex, IDictionary<string, string> errorDataDictionary = null)
        {
            await Task.Run(() => { Crashes.TrackError(ex, errorDataDictionary); });
        }
    }
}
