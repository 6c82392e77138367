// Stand-in for Prism (not the real library): watches a property path such as
// () => CurrentEbook.IsAlreadyDownloaded, following each object along it as it is replaced.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace Prism.Commands
{
    internal class PropertyObserver
    {
        private readonly Action onChanged;
        private readonly List<PropertyInfo> path;
        private readonly INotifyPropertyChanged[] sources;

        private PropertyObserver(object root, List<PropertyInfo> path, Action onChanged)
        {
            this.path = path;
            this.onChanged = onChanged;
            this.sources = new INotifyPropertyChanged[path.Count];
            Subscribe(0, root);
        }

        public static void Observe(Expression body, Action onChanged)
        {
            var path = new List<PropertyInfo>();
            var expression = body;
            while (expression is MemberExpression member && member.Member is PropertyInfo property)
            {
                path.Insert(0, property);
                expression = member.Expression;
            }
            var root = expression == null ? null : Expression.Lambda(expression).Compile().DynamicInvoke();
            new PropertyObserver(root, path, onChanged);
        }

        /// <summary>
        /// Listens to the object at step index of the path, and to the objects after it.
        /// </summary>
        private void Subscribe(int index, object source)
        {
            for (int i = index; i < path.Count; i++)
            {
                if (sources[i] != null)
                {
                    sources[i].PropertyChanged -= OnPropertyChanged;
                    sources[i] = null;
                }
            }
            for (int i = index; i < path.Count && source != null; i++)
            {
                // An object on the path that does not implement INotifyPropertyChanged is skipped
                // here without error, so its part of the path goes unwatched. Prism instead throws
                // InvalidOperationException when it cannot subscribe to such an object.
                if (source is INotifyPropertyChanged notifying)
                {
                    sources[i] = notifying;
                    notifying.PropertyChanged += OnPropertyChanged;
                }
                source = i + 1 < path.Count ? path[i].GetValue(source) : null;
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var index = Array.IndexOf(sources, sender);
            if (index < 0 || (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != path[index].Name))
            {
                return;
            }
            if (index + 1 < path.Count)
            {
                Subscribe(index + 1, path[index].GetValue(sender));
            }
            onChanged();
        }
    }
}
