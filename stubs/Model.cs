// Stand-in for the host program, which is not part of this project: the model of configurations,
// traces, their hosts and summaries, as far as the web back end reads it.
using System.Collections.Generic;

namespace Seldevel.Model
{
    public interface IBaseConfiguration
    {
        string ID { get; }
        string Name { get; }
    }

    public class TraceConfiguration : IBaseConfiguration
    {
        public TraceConfiguration(string id, string name)
        {
            ID = id;
            Name = name;
        }

        public string ID { get; }
        public string Name { get; }
    }

    /// <summary>
    /// A host of a trace; HostID is its index in the trace.
    /// </summary>
    public interface IHost
    {
        int HostID { get; }
        string PreferredName { get; }
        string CollectorID { get; }
    }

    /// <summary>
    /// A running trace.
    /// </summary>
    public interface ICollector
    {
        string ID { get; }
        string ConfigurationID { get; }
        string OriginalTarget { get; }
        // How often the trace samples its hosts.
        System.TimeSpan Interval { get; }
        IList<IHost> Hosts { get; }
    }

    public interface ISummaryDetails
    {
        string UniqueID { get; }
        string Name { get; }
        IEnumerable<IHost> Hosts { get; }
        bool IsAllTargets { get; }
    }

    public interface ISummary
    {
        string UniqueID { get; }
        void AddHost(string collectorID, int hostID);
    }

    public class ClientSentinelInfo
    {
        public long ID { get; set; }
        public string Name { get; set; }
        public bool IsOnline { get; set; }
    }
}
