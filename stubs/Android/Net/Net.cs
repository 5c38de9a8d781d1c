// Stand-in for Mono.Android: Android.Net (connectivity as the device sets it, URIs).
using Android.Host;

namespace Android.Net
{
    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1
    }

    public class ConnectivityManager
    {
        public NetworkInfo ActiveNetworkInfo
        {
            get { return Device.Network == DeviceNetwork.None ? null : new NetworkInfo(true); }
        }

        public NetworkInfo GetNetworkInfo(ConnectivityType networkType)
        {
            bool connected = (networkType == ConnectivityType.Wifi && Device.Network == DeviceNetwork.Wifi)
                || (networkType == ConnectivityType.Mobile && Device.Network == DeviceNetwork.Mobile);
            return new NetworkInfo(connected);
        }
    }

    public class NetworkInfo
    {
        readonly bool connected;

        internal NetworkInfo(bool connected)
        {
            this.connected = connected;
        }

        public bool IsConnected
        {
            get { return connected; }
        }

        /// <summary>
        /// Only Connected or Disconnected can come back, while Android's NetworkInfo.State also has
        /// Connecting, Suspended, Disconnecting and Unknown.
        /// </summary>
        public State GetState()
        {
            return connected ? State.Connected : State.Disconnected;
        }

        public enum State
        {
            Connected,
            Disconnected
        }
    }

    public class Uri
    {
        readonly string uriString;

        Uri(string uriString)
        {
            this.uriString = uriString;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public override string ToString()
        {
            return uriString;
        }
    }
}
