// Stand-in for .NET MAUI Essentials' Connectivity, which needs a phone: the network is reachable
// unless ANDROID_OFFLINE=1.
using System;

namespace Microsoft.Maui.Networking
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
        public ConnectivityChangedEventArgs(NetworkAccess networkAccess)
        {
            NetworkAccess = networkAccess;
        }

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        /// <summary>
        /// Never raised in this stub, unlike MAUI, which raises it when network access changes.
        /// </summary>
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        public static NetworkAccess NetworkAccess =>
            Environment.GetEnvironmentVariable("ANDROID_OFFLINE") == "1" ? NetworkAccess.None : NetworkAccess.Internet;
    }
}
