// Stand-in for the connectivity plugin (Connectivity.Plugin): CrossConnectivity.Current.IsConnected,
// answered from the machine's network state unless a test has set it.
using System.Net.NetworkInformation;

namespace Connectivity.Plugin
{
    public static class CrossConnectivity
    {
        public static ConnectivityImplementation Current { get; } = new ConnectivityImplementation();
    }

    public class ConnectivityImplementation
    {
        bool? fixedAnswer;

        /// <summary>
        /// Whether a network is available; once set, it answers the value set.
        /// </summary>
        public bool IsConnected
        {
            get { return fixedAnswer ?? NetworkInterface.GetIsNetworkAvailable(); }
            set { fixedAnswer = value; }
        }
    }
}
