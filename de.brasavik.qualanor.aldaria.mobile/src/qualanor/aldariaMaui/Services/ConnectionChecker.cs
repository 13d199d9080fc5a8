/*
 * Reports a connection only when network access is full internet; local, constrained or unknown
 * access counts as disconnected.
 */
using de.brasavik.qualanor.aldaria.mobile.Services;
using Microsoft.Maui.Networking;

namespace qualanor.aldariaMaui.Services
{
    public class ConnectionChecker : IConnectionChecker
    {
        public bool IsConnected
        {
            get { return Connectivity.Current.NetworkAccess == NetworkAccess.Internet; }
        }
    }
}
