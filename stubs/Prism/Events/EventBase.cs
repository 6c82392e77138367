// Stand-in for Prism (not the real library). The app imports Prism.Events but uses nothing from
// it, so the namespace holds only this empty type.
namespace Prism.Events
{
    public abstract class EventBase
    {
    }
}
