// The stand-in for the phone's renderer and touch screen: one layer of what is on the screen,
// the app's page at the bottom and popups, dialogs, alerts and other apps on top of it.
namespace TalveVio.Device
{
    internal sealed class ScreenLayer
    {
        public ScreenLayer(LayerKind kind, object source)
        {
            this.Kind = kind;
            this.Source = source;
        }

        public LayerKind Kind { get; }

        /// <summary>What the layer shows: the page, dialog view, popup page or dialog.</summary>
        public object Source { get; }

        /// <summary>True for layers whose views a tap reaches.</summary>
        public bool TakesTaps => Kind == LayerKind.Page || Kind == LayerKind.Dialog || Kind == LayerKind.Popup;
    }
}
