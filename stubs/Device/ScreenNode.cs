// The stand-in for the phone's renderer and touch screen: one element drawn on the screen, in
// visual-tree order, with the line of text it shows (if any) and the names a touch finds it by.
using Xamarin.Forms;

namespace TalveVio.Device
{
    internal sealed class ScreenNode
    {
        public ScreenNode(Element element, ScreenLayer layer, ListEntry entry, int indent)
        {
            this.Element = element;
            this.Layer = layer;
            this.Entry = entry;
            this.Indent = indent;
        }

        public Element Element { get; }

        public ScreenLayer Layer { get; }

        /// <summary>The innermost list item the element is drawn in, or null.</summary>
        public ListEntry Entry { get; }

        public int Indent { get; set; }

        /// <summary>The line shown for the element, or null for elements that show no text themselves.</summary>
        public string Line { get; set; }

        /// <summary>Put before the line: the item number of the list item the line starts.</summary>
        public string Prefix { get; set; }

        /// <summary>The text a touch finds the element by (its shown text without decoration).</summary>
        public string Text { get; set; }
    }
}
