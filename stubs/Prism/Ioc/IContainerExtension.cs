// Stand-in for Prism (not the real library).
namespace Prism.Ioc
{
    public interface IContainerExtension : IContainerRegistry, IContainerProvider
    {
    }
}
