// Stand-in for Prism (not the real library): parameters handed to the pages of a navigation,
// with the navigation's mode.
using Prism.Common;

namespace Prism.Navigation
{
    public class NavigationParameters : ParametersBase, INavigationParameters
    {
        internal NavigationMode Mode { get; set; }
    }
}
