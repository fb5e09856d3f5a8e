// Stand-in for the host program, which is not part of this project: its target parser and DNS
// helper. Look-ups go through System.Net.Dns.
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Utils
{
    /// <summary>
    /// A target as the user typed it: an address, or else a host name to resolve.
    /// </summary>
    public class DirectoryQueue
    {
        public IPAddress IPAddress { get; private set; }
        public string Hostname { get; private set; }
        public string EditComponent { get; private set; }

        public static DirectoryQueue BuildFunction(string text, bool strict)
        {
            IPAddress ip;
            if (!IPAddress.TryParse(text, out ip))
            {
                ip = null;
            }

            return new DirectoryQueue { IPAddress = ip, Hostname = ip == null ? text : null, EditComponent = text };
        }
    }

    public class DnsResolver
    {
    }

    public static class DatabaseContext
    {
        /// <summary>
        /// The target's first address, or null when its name does not resolve.
        /// </summary>
        public static IPAddress EditComponent(DnsResolver resolver, DirectoryQueue target)
        {
            return OrderAssembly(resolver, target).Result;
        }

        public static async Task<IPAddress> OrderAssembly(DnsResolver resolver, DirectoryQueue target)
        {
            try
            {
                return (await Dns.GetHostAddressesAsync(target.Hostname)).FirstOrDefault();
            }
            catch (SocketException)
            {
                return null;
            }
        }
    }
}
