// The stand-in for the phone's renderer and touch screen: an item of a list on the screen, with
// the number `pick N` chooses it by.
using Xamarin.Forms;

namespace TalveVio.Device
{
    internal sealed class ListEntry
    {
        public ListEntry(int number, Element owner, object item, Element view, ScreenLayer layer)
        {
            this.Number = number;
            this.Owner = owner;
            this.Item = item;
            this.View = view;
            this.Layer = layer;
        }

        public int Number { get; }

        /// <summary>The list: an ItemsView or a layout with BindableLayout items.</summary>
        public Element Owner { get; }

        public object Item { get; }

        /// <summary>The item as drawn: its template's view or cell; null when drawn as plain text.</summary>
        public Element View { get; }

        public ScreenLayer Layer { get; }
    }
}
