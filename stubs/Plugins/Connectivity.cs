// Stand-in for Xam.Plugin.Connectivity: the device's network state, read from the machine.
using System.Net.NetworkInformation;

namespace Plugin.Connectivity
{
    public class CrossConnectivity
    {
        public static CrossConnectivity Current { get; } = new CrossConnectivity();

        public bool IsConnected => NetworkInterface.GetIsNetworkAvailable();
    }
}
