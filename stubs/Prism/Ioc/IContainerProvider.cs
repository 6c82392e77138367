// Stand-in for Prism (not the real library): resolving from the container.
using System;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);

        /// <summary>
        /// Resolves with the given instances used for constructor parameters of their types.
        /// </summary>
        object Resolve(Type type, params (Type Type, object Instance)[] parameters);
    }
}
