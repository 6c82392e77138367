// The stand-in for the phone's renderer and touch screen: an item of a list on the screen, with
// the number `pick N` chooses it by.
using Xamarin.Forms;

namespace TalveVio.Device
{
    internal sealed class ListEntry
    {
        public ListEntry(int number, Element owner, object item, int index, int groupIndex, Element view, ScreenLayer layer)
        {
            this.Number = number;
            this.Owner = owner;
            this.Item = item;
            this.Index = index;
            this.GroupIndex = groupIndex;
            this.View = view;
            this.Layer = layer;
        }

        public int Number { get; }

        /// <summary>The list: an ItemsView, a ListView or a layout with BindableLayout items.</summary>
        public Element Owner { get; }

        public object Item { get; }

        /// <summary>The item's index (within its group when the list is grouped).</summary>
        public int Index { get; }

        /// <summary>The group's index, or -1 when the list is not grouped.</summary>
        public int GroupIndex { get; }

        /// <summary>The item as drawn: its template's view or cell; null when drawn as plain text.</summary>
        public Element View { get; }

        public ScreenLayer Layer { get; }
    }
}
