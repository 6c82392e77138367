// The stand-in for the phone's renderer and touch screen: the views a list's renderer makes for
// its items through the list's template (with the item as binding context, as logical children
// of the list, as the Android renderers do). They are kept while the item stays in the list and
// on the screen, and let go when it leaves.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace TalveVio.Device
{
    internal sealed class ItemViews
    {
        private readonly Dictionary<Element, Dictionary<object, Element>> views =
            new Dictionary<Element, Dictionary<object, Element>>(ItemComparer.Instance);
        private readonly Dictionary<Element, object> templates = new Dictionary<Element, object>(ItemComparer.Instance);
        private readonly Dictionary<Element, HashSet<object>> used = new Dictionary<Element, HashSet<object>>(ItemComparer.Instance);

        /// <summary>Starts a pass over the screen; what the pass does not ask for is let go at its end.</summary>
        public void Begin()
        {
            this.used.Clear();
        }

        public void End()
        {
            foreach (var owner in this.views.Keys.ToList())
            {
                this.used.TryGetValue(owner, out var kept);
                foreach (var key in this.views[owner].Keys.ToList())
                {
                    if (kept == null || !kept.Contains(key))
                    {
                        Release(owner, this.views[owner][key]);
                        this.views[owner].Remove(key);
                    }
                }
                if (this.views[owner].Count == 0)
                {
                    this.views.Remove(owner);
                    this.templates.Remove(owner);
                }
            }
        }

        /// <summary>
        /// The view for the key (an item, or a header or empty view object) drawn through the
        /// template; a new one when the item is new or the owner's template changed. Null when
        /// there is no template (the item is drawn as its text).
        /// </summary>
        public Element Get(Element owner, object key, object item, DataTemplate template, object ownerTemplate)
        {
            if (template == null)
            {
                return null;
            }
            if (this.templates.TryGetValue(owner, out var known) && !ReferenceEquals(known, ownerTemplate))
            {
                foreach (var stale in this.views[owner].Values)
                {
                    Release(owner, stale);
                }
                this.views.Remove(owner);
            }
            this.templates[owner] = ownerTemplate;
            if (!this.views.TryGetValue(owner, out var byKey))
            {
                byKey = new Dictionary<object, Element>(ItemComparer.Instance);
                this.views[owner] = byKey;
            }
            if (!this.used.TryGetValue(owner, out var keys))
            {
                keys = new HashSet<object>(ItemComparer.Instance);
                this.used[owner] = keys;
            }
            keys.Add(key);
            if (byKey.TryGetValue(key, out var view))
            {
                return view;
            }
            if (template is DataTemplateSelector selector)
            {
                template = selector.SelectTemplate(item, owner);
            }
            view = template?.CreateContent() as Element
                ?? throw new InvalidOperationException($"The item template of {owner.GetType().Name} made no view.");
            view.BindingContext = item;
            Adopt(owner, view);
            byKey[key] = view;
            return view;
        }

        private static void Adopt(Element owner, Element view)
        {
            if (owner is ItemsView itemsView)
            {
                itemsView.AddLogicalChild(view);
            }
            else
            {
                view.Parent = owner;
            }
        }

        private static void Release(Element owner, Element view)
        {
            if (owner is ItemsView itemsView)
            {
                itemsView.RemoveLogicalChild(view);
            }
            else if (view.Parent == owner)
            {
                view.Parent = null;
            }
        }
    }
}
