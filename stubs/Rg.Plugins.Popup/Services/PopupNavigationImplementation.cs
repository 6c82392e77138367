// Stand-in for the Rg.Plugins.Popup navigation (not the real library): a real popup stack,
// changed on the UI thread. A pushed page gets Appearing and then Pushed; a removed page gets
// Disappearing and then Popped. The pages are parented to the application while shown, so
// application resources reach them. No animations.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    internal sealed class PopupNavigationImplementation : IPopupNavigation
    {
        private readonly object gate = new object();
        private readonly List<PopupPage> stack = new List<PopupPage>();
        private readonly HashSet<PopupPage> parented = new HashSet<PopupPage>();

        public event EventHandler<PopupNavigationEventArgs> Pushed;

        public event EventHandler<PopupNavigationEventArgs> Popped;

        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (gate)
                {
                    return stack.ToArray();
                }
            }
        }

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            return OnUiThreadAsync(() =>
            {
                if (page == null)
                {
                    throw new ArgumentNullException(nameof(page));
                }
                lock (gate)
                {
                    if (stack.Contains(page))
                    {
                        throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before pushing it again.");
                    }
                    stack.Add(page);
                }
                if (page.Parent == null && Application.Current != null)
                {
                    page.Parent = Application.Current;
                    parented.Add(page);
                }
                page.SendAppearing();
                Pushed?.Invoke(this, new PopupNavigationEventArgs(page));
            });
        }

        public Task PopAsync(bool animate = true)
        {
            return OnUiThreadAsync(() =>
            {
                PopupPage top;
                lock (gate)
                {
                    if (stack.Count == 0)
                    {
                        throw new InvalidOperationException("No page in PopupStack.");
                    }
                    top = stack[stack.Count - 1];
                }
                Remove(top, animate);
            });
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            return OnUiThreadAsync(() => Remove(page, animate));
        }

        private static Task OnUiThreadAsync(Action action)
        {
            if (Device.IsInvokeRequired)
            {
                return Device.InvokeOnMainThreadAsync(action);
            }
            try
            {
                action();
                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                return Task.FromException(ex);
            }
        }

        private void Remove(PopupPage page, bool animate)
        {
            lock (gate)
            {
                if (page == null || !stack.Remove(page))
                {
                    throw new InvalidOperationException("The page has not been pushed yet or has been removed already.");
                }
            }
            page.SendDisappearing();
            if (parented.Remove(page))
            {
                page.Parent = null;
            }
            Popped?.Invoke(this, new PopupNavigationEventArgs(page));
        }
    }
}
