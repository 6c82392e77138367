// The stand-in for the phone's renderer and touch screen: what is on the screen at one moment, as
// text, with the elements, list items and layers behind it.
using System.Collections.Generic;
using System.Linq;

namespace TalveVio.Device
{
    internal sealed class Screen
    {
        public Screen(string text, IReadOnlyList<ScreenNode> nodes, IReadOnlyList<ListEntry> entries, IReadOnlyList<ScreenLayer> layers)
        {
            this.Text = text;
            this.Nodes = nodes;
            this.Entries = entries;
            this.Layers = layers;
        }

        public string Text { get; }

        public IReadOnlyList<ScreenNode> Nodes { get; }

        public IReadOnlyList<ListEntry> Entries { get; }

        public IReadOnlyList<ScreenLayer> Layers { get; }

        /// <summary>True while a loading indicator is shown.</summary>
        public bool IsBusy => Layers.Any(x => x.Kind == LayerKind.Loading);

        /// <summary>The topmost layer a touch lands on (toasts let touches through).</summary>
        public ScreenLayer TouchLayer => Layers.LastOrDefault(x => x.Kind != LayerKind.Toast);
    }
}
