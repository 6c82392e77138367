// The stand-in for the phone's renderer and touch screen: what a layer of the screen is.
namespace TalveVio.Device
{
    internal enum LayerKind
    {
        /// <summary>The app's page (the top modal page or the main page, down through tabs).</summary>
        Page,

        /// <summary>A Prism dialog over the page.</summary>
        Dialog,

        /// <summary>A popup page over the page.</summary>
        Popup,

        /// <summary>An alert or confirmation of UserDialogs, waiting for an answer.</summary>
        Alert,

        /// <summary>A loading indicator of UserDialogs; it takes no touches.</summary>
        Loading,

        /// <summary>A toast of UserDialogs; it lets touches through.</summary>
        Toast,

        /// <summary>Another app in front (a browser, mail, the store), opened by the app.</summary>
        OtherApp
    }
}
