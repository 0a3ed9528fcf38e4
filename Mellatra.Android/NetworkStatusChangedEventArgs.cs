/*
 * Event data holding one flag: whether a network connection is present.
 */
using System;

namespace Mellatra.Android
{
    public class NetworkStatusChangedEventArgs : EventArgs
    {
        public NetworkStatusChangedEventArgs(bool isConnect)
        {
            this.isConnect = isConnect;
        }

        public bool isConnect { get; private set; }
    }
}
