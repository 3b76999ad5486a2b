// Stand-in for the Plugin.Connectivity package (not served by NuGet): the machine's network state plus a switch for the host to go offline.
using Xamarin.Essentials;

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    using Plugin.Connectivity.Abstractions;

    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new ConnectivityImplementation();

        /// <summary>
        /// Stand-in only: the host's switch. While offline, CrossConnectivity and Xamarin.Essentials.Connectivity both report
        /// no network; flipping it raises Xamarin.Essentials' ConnectivityChanged (on the caller's thread) if the state changes.
        /// Starts offline when the environment has QUASALIO_OFFLINE=1.
        /// </summary>
        public static void SetOffline(bool offline) => NetworkState.ForcedOffline = offline;
    }

    internal sealed class ConnectivityImplementation : IConnectivity
    {
        public bool IsConnected => NetworkState.IsConnected;
    }
}
