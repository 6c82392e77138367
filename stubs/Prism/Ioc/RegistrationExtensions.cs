// Stand-in for Prism (not the real library): registering views for navigation and as dialogs.
using System;
using Prism.Common;
using Prism.Mvvm;

namespace Prism.Ioc
{
    public static class RegistrationExtensions
    {
        /// <summary>
        /// Here a name must be given, and a null name fails as a dictionary key in PageRegistry. In
        /// Prism the name is optional and falls back to the view type's name.
        /// </summary>
        public static IContainerRegistry RegisterDialog<TView, TViewModel>(this IContainerRegistry registry, string name)
        {
            PageRegistry.RegisterDialog(name, typeof(TView));
            ViewModelLocationProvider.Register(typeof(TView).ToString(), typeof(TViewModel));
            return registry.Register(typeof(TView), typeof(TView));
        }

        public static IContainerRegistry RegisterForNavigation<TView>(this IContainerRegistry registry)
        {
            return registry.RegisterForNavigation(typeof(TView), typeof(TView).Name);
        }

        public static IContainerRegistry RegisterForNavigation<TView>(this IContainerRegistry registry, string name)
        {
            return registry.RegisterForNavigation(typeof(TView), name);
        }

        public static IContainerRegistry RegisterForNavigation(this IContainerRegistry registry, Type viewType, string name)
        {
            PageRegistry.RegisterPage(name, viewType);
            return registry.Register(viewType, viewType);
        }
    }
}
