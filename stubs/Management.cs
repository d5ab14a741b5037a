// Stand-in for WMI's Win32_PingStatus (System.Management), which Mono does not implement.
// It holds only what CCWatch's PingHost calls and pings for real with
// System.Net.NetworkInformation.Ping.
using System;
using System.Collections;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private string query;

        public ManagementObjectSearcher(string scope, string query) {
            this.query = query;
        }

        /// <summary>
        /// Pings the query's Address (backslash escapes undone) with its Timeout in milliseconds. An
        /// empty address, which Ping would take for this machine, is not reached.
        /// </summary>
        public ManagementObjectCollection Get() {
            Match address = Regex.Match(query, @"Address='((?:\\.|[^'\\])*)'");
            string host = Regex.Replace(address.Groups[1].Value, @"\\(.)", "$1");
            uint status = (uint)IPStatus.DestinationHostUnreachable;

            try {
                int timeout = int.Parse(Regex.Match(query, @"Timeout=(\d+)").Groups[1].Value);
                if (host.Length > 0) {
                    using (Ping ping = new Ping()) {
                        status = (uint)ping.Send(host, timeout).Status;
                    }
                }
            } catch {
            }

            return new ManagementObjectCollection(new ManagementObject(status));
        }

        public void Dispose() {
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private ManagementObject[] items;

        public ManagementObjectCollection(params ManagementObject[] items) {
            this.items = items;
        }

        public IEnumerator GetEnumerator() {
            return items.GetEnumerator();
        }
    }

    public class ManagementObject
    {
        private uint statusCode;

        public ManagementObject(uint statusCode) {
            this.statusCode = statusCode;
        }

        /// <summary>
        /// Only "StatusCode": 0 when the echo reply came back.
        /// </summary>
        public object this[string propertyName] {
            get { return statusCode; }
        }
    }
}
