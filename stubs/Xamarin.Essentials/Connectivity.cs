// Stands in for Xamarin.Essentials' Connectivity: the phone has Internet access until the phone
// stand-in or a test switches it with SetNetworkAccess.
using System;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        /// <summary>
        /// What the phone's network does when it goes up or down: set the access and tell the
        /// listeners when it changed.
        /// </summary>
        public static void SetNetworkAccess(NetworkAccess access)
        {
            if (access == NetworkAccess)
            {
                return;
            }
            NetworkAccess = access;
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access));
        }
    }
}
