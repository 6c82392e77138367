// Stand-in for Prism (not the real library).
using System;

namespace Prism.Navigation
{
    public interface INavigationResult
    {
        Exception Exception { get; }

        bool Success { get; }
    }
}
