/*
 * Marker interface for event metric loggers; it has no members.
 */
namespace TalveVio.Mobile.Services.EventMetrics
{
    public interface IEventMetricLogger
    {
    }
}
