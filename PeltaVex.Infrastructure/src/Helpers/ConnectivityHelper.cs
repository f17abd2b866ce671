/*
 * Reports the device as connected only when MAUI reports full internet access, not local or
 * constrained access.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Networking;

namespace PeltaVex.Infrastructure.Helpers
{
    public static class ConnectivityHelper
    {
        public static bool IsConnectedToNetwork()
        {
            return Connectivity.Current.NetworkAccess == NetworkAccess.Internet;
        }
    }
}
