// Stand-in for Prism (not the real library).
namespace Prism.Navigation
{
    public interface INavigationAware : INavigatedAware
    {
    }
}
