// Stand-in for Plugin.Connectivity: the device's network state, connected at start;
// SetConnected changes it as the device would and raises ConnectivityChanged.
using System;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);
}

namespace Plugin.Connectivity
{
    public class DeviceConnectivity
    {
        /// <summary>
        /// Always starts true and changes only through SetConnected, unlike the plugin, which
        /// reports the device's real network state.
        /// </summary>
        public bool IsConnected { get; private set; } = true;

        public event ConnectivityChangedEventHandler ConnectivityChanged;

        public void SetConnected(bool connected)
        {
            if (IsConnected == connected)
                return;
            IsConnected = connected;
            ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = connected });
        }
    }

    public static class CrossConnectivity
    {
        public static DeviceConnectivity Current { get; } = new DeviceConnectivity();
    }
}
