// Stand-in for Prism (not the real library).
namespace Prism.Navigation
{
    public static class NavigationParametersExtensions
    {
        public static NavigationMode GetNavigationMode(this INavigationParameters parameters)
        {
            return parameters is NavigationParameters navigationParameters ? navigationParameters.Mode : NavigationMode.New;
        }
    }
}
