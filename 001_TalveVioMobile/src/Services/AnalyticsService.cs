/*
 * Sends each named event and its string properties to App Center Analytics, running the tracking
 * call on a thread-pool task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;

namespace TalveVio.Mobile.Services
{
    public class AnalyticsService : IAnalyticsService
    {
        public async Task TrackEventAsync(string eventName, IDictionary<string, string> eventDataDict)
        {
            await Task.Run(() => { Analytics.TrackEvent(eventName, eventDataDict); });
        }
    }
}
