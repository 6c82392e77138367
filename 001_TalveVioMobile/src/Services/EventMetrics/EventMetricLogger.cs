using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalveVio.Mobile.Services.EventMetrics
{
    /// <summary>
    /// Metrics travel as analytics events.
    /// </summary>
    public class EventMetricLogger : IEventMetricLogger
    {
        private readonly IAnalyticsService analyticsService;

        public EventMetricLogger(IAnalyticsService analyticsService)
        {
            this.analyticsService = analyticsService;
        }

        public Task LogMetricAsync(string metricName, IDictionary<string, string> metricData = null)
        {
            return analyticsService.TrackEventAsync(metricName, metricData);
        }
    }
}
