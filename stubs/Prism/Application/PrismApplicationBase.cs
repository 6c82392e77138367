// Stand-in for Prism (not the real library): the application base. Its constructor builds the
// container (Prism's own services, then the platform's, then the app's), sets the view model
// factory and calls OnInitialized, as Prism does before the app's constructor body runs. A modal
// page that the system pops (the back button) is told to the view models as going back.
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Xamarin.Forms;

namespace Prism
{
    public abstract class PrismApplicationBase : Application
    {
        private readonly Container container = new Container();

        protected PrismApplicationBase(IPlatformInitializer platformInitializer)
        {
            ConfigureViewModelLocator();
            ModalPopped += (sender, e) => PageNavigationService.OnSystemPopped(e.Modal);
            container.RegisterInstance(typeof(IContainerProvider), container);
            container.RegisterInstance(typeof(IContainerRegistry), container);
            container.Register(typeof(INavigationService), typeof(PageNavigationService));
            container.RegisterSingleton(typeof(IDialogService), typeof(DialogService));
            platformInitializer?.RegisterTypes(container);
            RegisterTypes(container);
            NavigationService = (INavigationService)container.Resolve(typeof(INavigationService));
            OnInitialized();
        }

        protected IContainerProvider Container => container;

        protected INavigationService NavigationService { get; }

        /// <summary>
        /// View models are made through the container, each with a navigation service of its own
        /// that navigates from its view.
        /// </summary>
        protected virtual void ConfigureViewModelLocator()
        {
            ViewModelLocationProvider.SetDefaultViewModelFactory((view, type) =>
            {
                var navigationService = (PageNavigationService)container.Resolve(typeof(INavigationService));
                navigationService.Owner = view as BindableObject;
                return container.Resolve(type, (typeof(INavigationService), navigationService));
            });
        }

        protected abstract void OnInitialized();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);
    }
}
