// Stand-in for Prism (not the real library): shows a registered dialog view over the page the user
// sees, behind a dimmed layer, until its view model asks to close.
using System;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Services.Dialogs
{
    public class DialogService : IDialogService
    {
        private readonly IContainerProvider container;

        public DialogService(IContainerProvider container)
        {
            this.container = container;
        }

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            var view = (View)container.Resolve(PageRegistry.GetDialogType(name));
            if (ViewModelLocator.GetAutowireViewModel(view) == null)
            {
                ViewModelLocator.SetAutowireViewModel(view, true);
            }
            var dialogAware = view.BindingContext as IDialogAware
                ?? throw new InvalidOperationException($"The view model of dialog '{name}' is not an IDialogAware.");
            var page = PageUtilities.GetVisiblePage() as ContentPage
                ?? throw new InvalidOperationException("A dialog needs a content page to show over.");

            var pageContent = page.Content;
            // The page (through its template's ContentPresenter, if any) lets go of its content
            // before the host takes it in.
            page.Content = null;
            var host = new Grid();
            if (pageContent != null)
            {
                host.Children.Add(pageContent);
            }
            host.Children.Add(new BoxView { Color = Color.Black, Opacity = 0.5 });
            view.HorizontalOptions = LayoutOptions.Center;
            view.VerticalOptions = LayoutOptions.Center;
            host.Children.Add(view);
            page.Content = host;

            void Close(IDialogParameters result)
            {
                if (!dialogAware.CanCloseDialog())
                {
                    return;
                }
                dialogAware.RequestClose -= Close;
                page.Content = null;
                host.Children.Clear();
                page.Content = pageContent;
                dialogAware.OnDialogClosed();
                callback?.Invoke(new DialogResult { Parameters = result ?? new DialogParameters() });
            }

            dialogAware.RequestClose += Close;
            dialogAware.OnDialogOpened(parameters ?? new DialogParameters());
        }
    }
}
