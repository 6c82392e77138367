namespace TalveVio.Mobile.Services.EventMetrics
{
    /// <summary>
    /// The metric logger ServiceRegistry registers; nothing in the app logs a metric yet.
    /// </summary>
    public class EventMetricLogger : IEventMetricLogger
    {
    }
}
