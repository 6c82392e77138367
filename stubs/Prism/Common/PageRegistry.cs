// Stand-in for Prism (not the real library): the views registered for navigation and as dialogs,
// by key.
using System;
using System.Collections.Generic;

namespace Prism.Common
{
    public static class PageRegistry
    {
        private static readonly Dictionary<string, Type> dialogs = new Dictionary<string, Type>();
        private static readonly Dictionary<string, Type> pages = new Dictionary<string, Type>();

        public static Type GetDialogType(string name)
        {
            lock (dialogs)
            {
                return dialogs.TryGetValue(name, out var type) ? type : throw new KeyNotFoundException($"No dialog is registered as '{name}'.");
            }
        }

        public static Type GetPageType(string name)
        {
            lock (pages)
            {
                return pages.TryGetValue(name, out var type) ? type : throw new KeyNotFoundException($"No page is registered for navigation as '{name}'.");
            }
        }

        public static void RegisterDialog(string name, Type viewType)
        {
            lock (dialogs)
            {
                dialogs[name] = viewType;
            }
        }

        public static void RegisterPage(string name, Type pageType)
        {
            lock (pages)
            {
                pages[name] = pageType;
            }
        }
    }
}
