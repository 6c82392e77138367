// Stand-in for Prism (not the real library).
using System;

namespace Prism.Navigation
{
    public class NavigationResult : INavigationResult
    {
        public Exception Exception { get; set; }

        public bool Success { get; set; }
    }
}
