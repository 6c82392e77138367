// Stand-in for Rg.Plugins.Popup.Events.PopupNavigationEventArgs (not the real library): the page
// of a Pushed or Popped event.
using System;
using Rg.Plugins.Popup.Pages;

namespace Rg.Plugins.Popup.Events
{
    public class PopupNavigationEventArgs : EventArgs
    {
        public PopupNavigationEventArgs(PopupPage page)
        {
            Page = page;
        }

        public PopupPage Page { get; }
    }
}
