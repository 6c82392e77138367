using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalveVio.Mobile.Services.EventMetrics
{
    public interface IEventMetricLogger
    {
        Task LogMetricAsync(string metricName, IDictionary<string, string> metricData = null);
    }
}
