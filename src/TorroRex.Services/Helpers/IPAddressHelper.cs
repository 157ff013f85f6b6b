/*
 * Resolves the local host name through DNS to list this machine's addresses, and picks the first
 * IPv4 one.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace TorroRex.Services.Helpers
{
    public static class IPAddressHelper
    {
        public static IPAddress[] GetCurrentMachineIPs()
        {
            var ipAdd = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
            return ipAdd;
        }

        public static IPAddress GetCurrentMachineIP()
        {
            // Null when no IPv4 address is listed.
            var ipAdd = GetCurrentMachineIPs().FirstOrDefault(x => x.AddressFamily == AddressFamily.InterNetwork);
            return ipAdd;
        }
    }
}
