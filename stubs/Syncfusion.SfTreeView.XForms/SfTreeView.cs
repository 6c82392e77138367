// Stand-in for Syncfusion.SfTreeView.XForms (not the real library). Builds a TreeViewNode for each
// item of ItemsSource and, through the collection property named by ChildPropertyName, for their
// children (rebuilt when any of those collections changes), and lists the visible nodes (roots,
// and the children of expanded nodes) in a Xamarin.Forms CollectionView through ItemTemplate. A tap
// on a node (SimulateTap, for the device stand-in) selects its Content, expands or collapses a
// node with children, raises ItemTapped and runs TapCommand with the node. It runs unlicensed and
// says so once on the device log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Syncfusion.Licensing;
using Syncfusion.TreeView.Engine;
using Xamarin.Forms;

namespace Syncfusion.XForms.TreeView
{
    public class SfTreeView : ContentView
    {
        public static readonly BindableProperty ChildPropertyNameProperty =
            BindableProperty.Create(nameof(ChildPropertyName), typeof(string), typeof(SfTreeView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((SfTreeView)bindable).BuildNodes());

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfTreeView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((SfTreeView)bindable).BuildNodes());

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfTreeView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((SfTreeView)bindable).ResetRows());

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfTreeView), null, BindingMode.TwoWay);

        public static readonly BindableProperty TapCommandProperty =
            BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(SfTreeView), null);

        private readonly CollectionView rows;
        private readonly ObservableCollection<TreeViewNode> visibleNodes;
        private readonly List<INotifyCollectionChanged> watchedCollections;
        private List<TreeViewNode> rootNodes;

        public SfTreeView()
        {
            LicenseState.NoteControlCreated(nameof(SfTreeView));

            this.visibleNodes = new ObservableCollection<TreeViewNode>();
            this.watchedCollections = new List<INotifyCollectionChanged>();
            this.rootNodes = new List<TreeViewNode>();
            this.rows = new CollectionView { ItemsSource = this.visibleNodes };
            ResetRows();
            Content = this.rows;
        }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        /// <summary>
        /// The name of the items' property that holds their child items, e.g. "NestedItems".
        /// </summary>
        public string ChildPropertyName
        {
            get => (string)GetValue(ChildPropertyNameProperty);
            set => SetValue(ChildPropertyNameProperty, value);
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// The row template, with the node's Content as binding context. A DataTemplateSelector
        /// gets the TreeViewNode to choose by.
        /// </summary>
        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        /// <summary>
        /// The Content of the selected node.
        /// </summary>
        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        /// <summary>
        /// Run on a tap with the tapped TreeViewNode.
        /// </summary>
        public ICommand TapCommand
        {
            get => (ICommand)GetValue(TapCommandProperty);
            set => SetValue(TapCommandProperty, value);
        }

        /// <summary>
        /// Scrolls to the node of the item; with canExpand, first expands its ancestors so that
        /// it is listed.
        /// </summary>
        public void BringIntoView(object item, bool disableAnimation, bool canExpand, ScrollToPosition position)
        {
            var node = FindNode(item);
            if (node == null)
            {
                return;
            }

            if (canExpand)
            {
                for (var parent = node.ParentNode; parent != null; parent = parent.ParentNode)
                {
                    parent.IsExpanded = true;
                }
            }

            if (this.visibleNodes.Contains(node))
            {
                // Center is the only position the app asks for.
                this.rows.ScrollTo(node, position: Xamarin.Forms.ScrollToPosition.Center, animate: !disableAnimation);
            }
        }

        /// <summary>
        /// Does what a tap on a node's row does; item is the TreeViewNode or its Content.
        /// </summary>
        public void SimulateTap(object item)
        {
            var node = item as TreeViewNode ?? FindNode(item);
            if (node == null)
            {
                return;
            }

            SelectedItem = node.Content;
            if (node.HasChildNodes)
            {
                node.IsExpanded = !node.IsExpanded;
            }

            ItemTapped?.Invoke(this, new ItemTappedEventArgs(node));

            var command = TapCommand;
            if (command != null && command.CanExecute(node))
            {
                command.Execute(node);
            }
        }

        private IEnumerable<TreeViewNode> AllNodes(IEnumerable<TreeViewNode> nodes)
        {
            foreach (var node in nodes)
            {
                yield return node;
                foreach (var child in AllNodes(node.ChildNodes))
                {
                    yield return child;
                }
            }
        }

        private void BuildNodes()
        {
            var expanded = new HashSet<object>(AllNodes(this.rootNodes).Where(n => n.IsExpanded).Select(n => n.Content));

            foreach (var collection in this.watchedCollections)
            {
                collection.CollectionChanged -= OnSourceCollectionChanged;
            }

            this.watchedCollections.Clear();
            this.rootNodes = MakeNodes(ItemsSource, null, expanded);
            ShowVisibleNodes();
        }

        private TreeViewNode FindNode(object content)
        {
            return content == null ? null : AllNodes(this.rootNodes).FirstOrDefault(n => Equals(n.Content, content));
        }

        private IEnumerable GetChildItems(object item)
        {
            var name = ChildPropertyName;
            if (item == null || string.IsNullOrEmpty(name))
            {
                return null;
            }

            var value = item.GetType().GetRuntimeProperty(name)?.GetValue(item);
            return value is string ? null : value as IEnumerable;
        }

        private List<TreeViewNode> MakeNodes(IEnumerable items, TreeViewNode parent, HashSet<object> expanded)
        {
            var nodes = new List<TreeViewNode>();
            if (items == null)
            {
                return nodes;
            }

            if (items is INotifyCollectionChanged observable)
            {
                observable.CollectionChanged += OnSourceCollectionChanged;
                this.watchedCollections.Add(observable);
            }

            foreach (var item in items)
            {
                var childNodes = new List<TreeViewNode>();
                var node = new TreeViewNode(item, parent, childNodes);
                childNodes.AddRange(MakeNodes(GetChildItems(item), node, expanded));
                node.IsExpanded = item != null && expanded.Contains(item);
                node.ExpansionChanged += (sender, e) => ShowVisibleNodes();
                nodes.Add(node);
            }

            return nodes;
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            BuildNodes();
        }

        private void ResetRows()
        {
            this.rows.ItemTemplate = new NodeTemplateSelector(this);
        }

        private void ShowVisibleNodes()
        {
            this.visibleNodes.Clear();
            foreach (var node in VisibleNodes(this.rootNodes))
            {
                this.visibleNodes.Add(node);
            }
        }

        private IEnumerable<TreeViewNode> VisibleNodes(IEnumerable<TreeViewNode> nodes)
        {
            foreach (var node in nodes)
            {
                yield return node;
                if (node.IsExpanded)
                {
                    foreach (var child in VisibleNodes(node.ChildNodes))
                    {
                        yield return child;
                    }
                }
            }
        }
    }
}
