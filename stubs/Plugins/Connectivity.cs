// Stand-in for the Plugin.Connectivity package (not served by NuGet): the machine's network state plus a switch for the host to go offline.
using System;
using Xamarin.Essentials;

namespace Plugin.Connectivity.Abstractions
{
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);

    public interface IConnectivity
    {
        bool IsConnected { get; }

        /// <summary>A bool property here because 002 reads it as one (in the package it is IsReachable(host, msTimeout)). Same as IsConnected.</summary>
        bool IsReachable { get; }

        event ConnectivityChangedEventHandler ConnectivityChanged;
    }
}

namespace Plugin.Connectivity
{
    using Plugin.Connectivity.Abstractions;

    public static class CrossConnectivity
    {
        static readonly ConnectivityImplementation current = new ConnectivityImplementation();

        public static IConnectivity Current => current;

        /// <summary>
        /// Stand-in only: the host's switch. While true, CrossConnectivity and Xamarin.Essentials.Connectivity both report
        /// no network; flipping it raises both ConnectivityChanged events (on the caller's thread) if the state changes.
        /// Starts true when the environment has QUASALIO_OFFLINE=1.
        /// </summary>
        public static bool ForcedOffline { get => NetworkState.ForcedOffline; set => NetworkState.ForcedOffline = value; }

        public static void SetOffline(bool offline) => ForcedOffline = offline;
    }

    internal sealed class ConnectivityImplementation : IConnectivity
    {
        public ConnectivityImplementation()
        {
            NetworkState.Changed += connected => ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = connected });
        }

        public bool IsConnected => NetworkState.IsConnected;
        public bool IsReachable => NetworkState.IsConnected;
        public event ConnectivityChangedEventHandler ConnectivityChanged;
    }
}
