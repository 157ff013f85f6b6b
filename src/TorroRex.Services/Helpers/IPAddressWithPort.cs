using System.Net;

namespace TorroRex.Services.Helpers
{
    // A remote server written "ip" or "ip:port" (SFTP, port 22 unless given).
    public class IPAddressWithPort
    {
        public IPAddress IP { get; set; }
        public int Port { get; set; }

        public IPAddressWithPort(string address)
        {
            var parts = address.Trim().Split(':');
            IP = IPAddress.Parse(parts[0]);
            Port = parts.Length > 1 ? int.Parse(parts[1]) : 22;
        }
    }
}
