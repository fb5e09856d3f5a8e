// Stand-in for the host program, which is not part of this project: the connection to its tracing
// server and that server, kept in memory. Traces are not run; the stand-in has no sentinels, so a
// trace asked of a sentinel is kept here like any other.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CoreLib;
using Seldevel.Model;
using Seldevel.Settings;
using Utils;

namespace Seldevel.Controller
{
    public class ServerConnection
    {
        public ServerConnection(WindowHelper targetColumnDefs, WindowHelper summaryColumnDefs)
        {
            PingServer = new PartitionEditor();
            TargetColumnDefs = new ColumnSettings(targetColumnDefs);
            SummaryColumnDefs = new ColumnSettings(summaryColumnDefs);
        }

        public PartitionEditor PingServer { get; }
        public ColumnSettings TargetColumnDefs { get; }
        public ColumnSettings SummaryColumnDefs { get; }
        public LicenseService LicenseService { get; } = new LicenseService();
    }

    /// <summary>
    /// The column definitions stored in the host's settings.
    /// </summary>
    public class ColumnSettings
    {
        readonly WindowHelper columns;

        public ColumnSettings(WindowHelper columns)
        {
            this.columns = columns;
        }

        public WindowHelper ResolveResource()
        {
            return columns;
        }
    }

    /// <summary>
    /// The web back end only hands the licence service on to the views, so it has no members here.
    /// </summary>
    public class LicenseService
    {
    }

    public class PartitionEditor
    {
        readonly Dictionary<string, Trace> traces = new Dictionary<string, Trace>();
        readonly List<Summary> summaries = new List<Summary>();
        IBaseConfiguration[] configurations = new IBaseConfiguration[0];
        int lastTraceID;

        public event Action<ISettingsChangedEventArgs> SettingsChangedEvent;
        public event Action SummaryListUpdated;

        public DnsResolver DnsResolver { get; } = new DnsResolver();
        public TimeSpan DefaultTraceInterval { get; set; } = TimeSpan.FromSeconds(1);

        public IBaseConfiguration[] GetConfigurations()
        {
            return configurations.ToArray();
        }

        /// <summary>
        /// Changes the configurations as the host's settings do, and raises SettingsChangedEvent.
        /// </summary>
        public void SetConfigurations(params IBaseConfiguration[] configurations)
        {
            this.configurations = configurations;
            SettingsChangedEvent?.Invoke(new SettingsChangedEventArgs());
        }

        public List<ISummaryDetails> GetAllSummaryDetails()
        {
            lock (summaries)
            {
                return summaries.ToList<ISummaryDetails>();
            }
        }

        public ISummary CreateNewSummary(string name)
        {
            Summary summary = new Summary(this, Guid.NewGuid().ToString("N"), name);
            lock (summaries)
            {
                summaries.Add(summary);
            }
            SummaryListUpdated?.Invoke();
            return summary;
        }

        public void DeleteSummary(string uniqueID)
        {
            lock (summaries)
            {
                summaries.RemoveAll(q => q.UniqueID == uniqueID);
            }
            SummaryListUpdated?.Invoke();
        }

        internal Summary FindSummary(string uniqueID)
        {
            lock (summaries)
            {
                return summaries.FirstOrDefault(q => q.UniqueID == uniqueID);
            }
        }

        /// <summary>
        /// Returns the new trace's collector ID. Its one host is the resolved target.
        /// </summary>
        public string CreateNewTrace(string target, IPAddress ip, string hostname, string configurationID, TimeSpan interval, string description, bool start)
        {
            return AddTrace(target, hostname ?? ip?.ToString() ?? target, configurationID, interval);
        }

        public Task<string> CreateNewTraceOnSentinel(string target, string configurationID, TimeSpan interval, long sentinelID, bool start)
        {
            return Task.FromResult(AddTrace(target, target, configurationID, interval));
        }

        string AddTrace(string target, string hostName, string configurationID, TimeSpan interval)
        {
            // Digits only, so an ID is never taken for a summary's "e" ID or split as a host path.
            string id = Interlocked.Increment(ref lastTraceID).ToString();
            lock (traces)
            {
                traces[id] = new Trace(id, target, hostName, configurationID, interval);
            }
            return id;
        }

        public ICollector GetCollectorByID(string id)
        {
            lock (traces)
            {
                Trace trace;
                return traces.TryGetValue(id, out trace) ? trace : null;
            }
        }

        internal void CloseTrace(string id)
        {
            lock (traces)
            {
                traces.Remove(id);
            }
        }

        public Task<List<ClientSentinelInfo>> GetSentinels()
        {
            return Task.FromResult(new List<ClientSentinelInfo>());
        }
    }

    class Trace : ICollector
    {
        public Trace(string id, string originalTarget, string hostName, string configurationID, TimeSpan interval)
        {
            ID = id;
            Interval = interval;
            OriginalTarget = originalTarget;
            ConfigurationID = configurationID;
            Hosts = new List<IHost> { new Host(id, 0, hostName) };
        }

        public string ID { get; }
        public string ConfigurationID { get; }
        public string OriginalTarget { get; }
        public TimeSpan Interval { get; }
        public IList<IHost> Hosts { get; }
        public bool Running { get; set; } = true;
    }

    class Host : IHost
    {
        public Host(string collectorID, int hostID, string preferredName)
        {
            CollectorID = collectorID;
            HostID = hostID;
            PreferredName = preferredName;
        }

        public int HostID { get; }
        public string PreferredName { get; }
        public string CollectorID { get; }
    }

    /// <summary>
    /// A named group of hosts from any traces. The stand-in keeps no all-targets summary.
    /// </summary>
    class Summary : ISummary, ISummaryDetails
    {
        readonly PartitionEditor server;
        readonly List<IHost> hosts = new List<IHost>();

        public Summary(PartitionEditor server, string uniqueID, string name)
        {
            this.server = server;
            UniqueID = uniqueID;
            Name = name;
        }

        public string UniqueID { get; }
        public string Name { get; set; }
        public bool IsAllTargets { get { return false; } }
        public IEnumerable<IHost> Hosts { get { lock (hosts) { return hosts.ToArray(); } } }

        public void AddHost(string collectorID, int hostID)
        {
            IHost host = server.GetCollectorByID(collectorID)?.Hosts.ElementAtOrDefault(hostID);
            lock (hosts)
            {
                if (host != null && !hosts.Contains(host))
                {
                    hosts.Add(host);
                }
            }
        }

        public void RemoveHost(IHost host)
        {
            lock (hosts)
            {
                hosts.Remove(host);
            }
        }
    }
}
