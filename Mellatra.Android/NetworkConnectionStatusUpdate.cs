using System;
using Android.Content;
using Android.Net;

namespace Mellatra.Android
{
    /// <summary>
    /// Receives the connectivity broadcasts. Each receiver raises OnNetworkStatusChanged for its own listeners;
    /// the static NetworkStatusChanged is raised once for each change of the connection state.
    /// </summary>
    public class NetworkConnectionStatusUpdate : BroadcastReceiver
    {
        private static readonly object sync = new object();
        /// <summary>
        /// Null until the first broadcast, so the first one always counts as a change.
        /// </summary>
        private static bool? lastConnected;

        public static event EventHandler<NetworkStatusChangedEventArgs> NetworkStatusChanged;

        public event EventHandler<NetworkStatusChangedEventArgs> OnNetworkStatusChanged;

        public override void OnReceive(Context context, Intent intent)
        {
            var connectivity = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
            // No connectivity service or no active network counts as disconnected.
            var networkInfo = connectivity == null ? null : connectivity.ActiveNetworkInfo;
            var args = new NetworkStatusChangedEventArgs(networkInfo != null && networkInfo.IsConnected);

            // Instance listeners hear every broadcast, repeats included.
            OnNetworkStatusChanged?.Invoke(this, args);

            bool changed;
            // Compare and store under one lock, so two receivers cannot both report the same
            // change.
            lock (sync)
            {
                changed = lastConnected != args.isConnect;
                lastConnected = args.isConnect;
            }
            if (changed)
                NetworkStatusChanged?.Invoke(this, args);
        }
    }
}
