// Stand-in for Xamarin.Essentials (not the real package): the phone's network state as the app
// sees it. It starts online; the device stand-in switches it off and on (SimulateNetworkAccess),
// which raises ConnectivityChanged. Only the state changes: requests still reach the server.
using System;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        None,
        Internet
    }

    public static class Connectivity
    {
        private static volatile NetworkAccess networkAccess = NetworkAccess.Internet;

        public static NetworkAccess NetworkAccess => networkAccess;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        /// <summary>
        /// Does what the phone's network going off or on does: a new state raises ConnectivityChanged.
        /// </summary>
        public static void SimulateNetworkAccess(NetworkAccess access)
        {
            if (networkAccess == access)
            {
                return;
            }
            networkAccess = access;
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access));
        }
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        public NetworkAccess NetworkAccess { get; }
    }
}
