// Stand-in for Prism (not the real library): navigation by registered key. "A" pushes A from the
// page this service belongs to, "../A" replaces that page with A, "/A/B" makes A (with B pushed
// into it) the app's main page.
using System.Threading.Tasks;

namespace Prism.Navigation
{
    public interface INavigationService
    {
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null);

        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);
    }
}
