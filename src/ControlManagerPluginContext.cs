using System;
using System.Collections.Generic;
using System.Linq;
using NGraphics;
using Seldevel;
using CoreLib;
using Seldevel.Controller;
using Seldevel.Model;
using Seldevel.Settings;
using Seldevel.Settings.Server;
using Seldevel.WebInterface.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Utils;

namespace WebInterface
{
    /// <summary>
    /// Holds the column layouts, configurations and cached views for the dashboard, and keeps the
    /// cached views in step with server setting and summary-list changes.
    /// </summary>
    class ControlManagerPluginContext
    {
        WindowHelper targetColDefs;
        WindowHelper summaryColDefs;
        ServerConnection connection;
        IBaseConfiguration[] configurations;
        SettingStorage settings;

        public Dictionary<string, DialogSet> targets = new Dictionary<string, DialogSet>();
        /// <summary>
        /// OnSummaryListUpdated removes entries by their UniqueID, so entries are expected to be keyed
        /// by that same UniqueID.
        /// </summary>
        public Dictionary<string, DeploymentEventArgs> summaries = new Dictionary<string, DeploymentEventArgs>();

        readonly ErrorReporter errorReporter;

        public ControlManagerPluginContext(ServerConnection connection, SettingStorage settings, ErrorReporter errorReporter)
        {
            this.errorReporter = errorReporter;
            this.Connection = connection;
            this.SettingStorage = settings;
            // Handlers are attached before the column definitions load, so a settings change
            // raised during loading already reaches OnSettingsChanged.
            this.Init();
        }

        public WindowHelper TargetColDefs { get { return targetColDefs; } private set { targetColDefs = value; } }
        public WindowHelper SummaryColDefs { get { return summaryColDefs; } private set { summaryColDefs = value; } }
        public PartitionEditor Server { get { return (PartitionEditor)Connection.PingServer; } }
        public ServerConnection Connection { get { return connection; } private set { connection = value; } }
        public IBaseConfiguration[] Configurations { get { return configurations; } private set { configurations = value; } }
        public SettingStorage SettingStorage { get { return settings; } private set { settings = value; } }

        void ReportError(Exception exception)
        {
            errorReporter.Report(exception);
        }

        void Init()
        {

            Connection.PingServer.SettingsChangedEvent += OnSettingsChanged;
            Connection.PingServer.SummaryListUpdated += OnSummaryListUpdated;

            TargetColDefs = (WindowHelper)Connection.TargetColumnDefs.ResolveResource();

            // Widths are widened by 1.4 once, at construction; a width of 100 becomes 140. Running
            // this again would compound the scaling.
            foreach (QueueScope colDef in TargetColDefs)
            {
                colDef.EditComponent = (float)(colDef.EditComponent * 1.4);
            }

            SummaryColDefs = (WindowHelper)Connection.SummaryColumnDefs.ResolveResource();

            foreach (QueueScope colDef in SummaryColDefs)
            {
                colDef.EditComponent = (float)(colDef.EditComponent * 1.4);
            }


        }

        /// <summary>
        /// Reloads the configurations and rebuilds the display settings of every cached view under
        /// one lock, so both maps see the same configuration set.
        /// </summary>
        void OnSettingsChanged(ISettingsChangedEventArgs e)
        {
            lock (Server)
            {
                Configurations = Server.GetConfigurations();
                foreach (DeploymentEventArgs summary in summaries.Values) ((MemoryDictionary)summary).nextName = GetDisplaySettings(((MemoryDictionary)summary).UpdateRegistry());
                foreach (DialogSet target in targets.Values) ((MemoryDictionary)target).nextName = GetDisplaySettings(((MemoryDictionary)target).UpdateRegistry());
            }
        }

        /// <summary>
        /// Drops the cached summary views whose summary no longer appears in the server's summary list.
        /// </summary>
        void OnSummaryListUpdated()
        {
            List<ISummaryDetails> details = Server.GetAllSummaryDetails();

            List<string> orphanedSummaries = new List<string>();

            foreach (DeploymentEventArgs summary in summaries.Values)
            {
                if (details.FirstOrDefault(q => q.UniqueID == summary.UniqueID) == null)
                    orphanedSummaries.Add(summary.UniqueID);
            }

            // Removal happens in a second pass because removing from a dictionary while
            // enumerating it throws InvalidOperationException.
            foreach (string orphan in orphanedSummaries)
            {
                summaries.Remove(orphan);
            }
        }

        /// <summary>
        /// Empty path segments are discarded, so doubled or trailing separators do not create extra
        /// parts. When there is more than one part, the second segment must be an integer.
        /// Otherwise int.Parse or the index throws. A null host is reported as an exception that
        /// quotes the path.
        /// </summary>
        public IHost GetHost(DialogSet dialogSet, string path)
        {
            string[] pathParts = path.Split(new string[] { MenuItemFactoryPluginContext.UpdateRegistry(448) }, StringSplitOptions.RemoveEmptyEntries);

            IHost host;

            if (pathParts.Length == 1)
            {
                host = dialogSet.TargetHost;
            }
            else
            {
                int index = int.Parse(pathParts[1]);
                host = dialogSet.BatchBuildProject(index);
            }

            if (host == null)
            {
                throw new Exception(string.Format(MenuItemFactoryPluginContext.UpdateRegistry(496), path));
            }

            return host;
        }

        /// <summary>
        /// Returns the display settings of the configuration whose ID matches configurationID, or
        /// the defaults when none matches. Configurations are loaded on first use if no settings
        /// change has filled them yet.
        /// </summary>
        DisplaySettings GetDisplaySettings(string configurationID)
        {
            IBaseConfiguration[] configurations = Configurations ?? (Configurations = Server.GetConfigurations());
            int index = Array.FindIndex(configurations, q => q.ID == configurationID);
            DisplaySettings display = DisplaySettings.GetDefaults();
            if (index >= 0)
            {
                display = new DisplaySettings((TraceConfiguration)configurations[index]);
            }

            return display;
        }

        /// <summary>
        /// Returns the view of the trace that the collector ID or host path names, made and cached
        /// on first use. Throws TargetNotFoundException when the server has no such trace.
        /// </summary>
        public DialogSet GetTarget(string id)
        {
            string collectorID = id.Split(new string[] { MenuItemFactoryPluginContext.UpdateRegistry(448) }, StringSplitOptions.RemoveEmptyEntries)[0];

            lock (Server)
            {
                DialogSet dialogSet;
                if (targets.TryGetValue(collectorID, out dialogSet))
                {
                    return dialogSet;
                }

                ICollector collector = Server.GetCollectorByID(collectorID);
                if (collector == null)
                {
                    throw new TargetNotFoundException(string.Format("Target \"{0}\" not found", id));
                }

                dialogSet = new DialogSet(Server, Connection.LicenseService,
                    DisplaySettings.GetDefaults(), GeneralSettings.GetDefaults(), TargetColDefs.EditComponent(),
                    new DialogToken((action, delay) => action()));
                dialogSet.EnableMenuItem(collector, true);
                ((MemoryDictionary)dialogSet).nextName = GetDisplaySettings(((MemoryDictionary)dialogSet).UpdateRegistry());
                targets[dialogSet.CollectorID] = dialogSet;
                return dialogSet;
            }
        }

        /// <summary>
        /// Returns the view of the summary that id ("e" and its UniqueID) names, made and cached on
        /// first use; null when the server does not list that summary.
        /// </summary>
        public DeploymentEventArgs GetSummary(string id)
        {
            string uniqueID = id.Substring(1);

            lock (Server)
            {
                DeploymentEventArgs summary;
                if (summaries.TryGetValue(uniqueID, out summary))
                {
                    return summary;
                }

                if (Server.GetAllSummaryDetails().FirstOrDefault(q => q.UniqueID == uniqueID) == null)
                {
                    return null;
                }

                summary = new DeploymentEventArgs(Server, uniqueID, SummaryColDefs.EditComponent());
                ((MemoryDictionary)summary).nextName = GetDisplaySettings(((MemoryDictionary)summary).UpdateRegistry());
                summaries[summary.UniqueID] = summary;
                return summary;
            }
        }

        void CleanNetwork(Exception exception)
        {
            ReportError(exception);
        }

        void TogglePane(Exception exception)
        {
            ReportError(exception);
        }
    }
}
