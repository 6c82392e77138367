/*
 * Sends a named analytics event with optional string key-value data.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalveVio.Mobile.Services
{
    public interface IAnalyticsService
    {
        Task TrackEventAsync(string eventName, IDictionary<string, string> eventDataDict = null);
    }
}
