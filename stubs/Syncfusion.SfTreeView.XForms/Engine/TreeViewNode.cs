// Stand-in for Syncfusion.SfTreeView.XForms (not the real library): one node of an SfTreeView,
// made by the tree view for each item of its ItemsSource and, through ChildPropertyName, of their
// children.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Syncfusion.TreeView.Engine
{
    public class TreeViewNode : INotifyPropertyChanged
    {
        private bool isExpanded;

        internal TreeViewNode(object content, TreeViewNode parentNode, IList<TreeViewNode> childNodes)
        {
            this.Content = content;
            this.ParentNode = parentNode;
            this.ChildNodes = new ReadOnlyCollection<TreeViewNode>(childNodes);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        internal event EventHandler ExpansionChanged;

        /// <summary>
        /// The nodes made from this node's children; filled by the tree view as it builds.
        /// </summary>
        public IReadOnlyList<TreeViewNode> ChildNodes { get; }

        /// <summary>
        /// The item of ItemsSource (or of a child collection) this node stands for.
        /// </summary>
        public object Content { get; }

        public bool HasChildNodes => ChildNodes.Count > 0;

        /// <summary>
        /// Whether the child nodes are shown.
        /// </summary>
        public bool IsExpanded
        {
            get => this.isExpanded;
            set
            {
                if (this.isExpanded == value)
                {
                    return;
                }

                this.isExpanded = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsExpanded)));
                ExpansionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal TreeViewNode ParentNode { get; }
    }
}
