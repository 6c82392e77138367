// Stand-in for Prism (not the real library): finds and makes the view model of a view.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Prism.Mvvm
{
    public static class ViewModelLocationProvider
    {
        private static readonly Dictionary<string, Type> registeredViewModels = new Dictionary<string, Type>();
        /// <summary>
        /// Passing true lets a non-public constructor be used. Prism's own default factory calls
        /// Activator.CreateInstance(type), which needs a public parameterless constructor.
        /// </summary>
        private static Func<object, Type, object> defaultViewModelFactory = (view, type) => Activator.CreateInstance(type, true);
        private static Func<Type, Type> defaultViewTypeToViewModelTypeResolver = DefaultResolver;

        public static void AutoWireViewModelChanged(object view, Action<object, object> setDataContextCallback)
        {
            Type viewModelType;
            lock (registeredViewModels)
            {
                registeredViewModels.TryGetValue(view.GetType().ToString(), out viewModelType);
            }
            viewModelType ??= defaultViewTypeToViewModelTypeResolver(view.GetType());
            if (viewModelType != null)
            {
                setDataContextCallback(view, defaultViewModelFactory(view, viewModelType));
            }
        }

        public static void Register(string viewTypeName, Type viewModelType)
        {
            lock (registeredViewModels)
            {
                registeredViewModels[viewTypeName] = viewModelType;
            }
        }

        public static void SetDefaultViewModelFactory(Func<object, Type, object> viewModelFactory)
        {
            defaultViewModelFactory = viewModelFactory;
        }

        public static void SetDefaultViewTypeToViewModelTypeResolver(Func<Type, Type> viewTypeToViewModelTypeResolver)
        {
            defaultViewTypeToViewModelTypeResolver = viewTypeToViewModelTypeResolver;
        }

        /// <summary>
        /// "X.Views.HomeView" maps to "X.ViewModels.HomeViewModel" in the view's assembly.
        /// </summary>
        private static Type DefaultResolver(Type viewType)
        {
            var viewModelName = viewType.FullName.Replace(".Views.", ".ViewModels.");
            viewModelName += viewModelName.EndsWith("View") ? "Model" : "ViewModel";
            return viewType.GetTypeInfo().Assembly.GetType(viewModelName);
        }
    }
}
