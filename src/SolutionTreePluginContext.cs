/*
 * Handles GET commands under the cmd route that create, change and remove traced targets and
 * summaries. Each one hands the affected target set or summary to the shared page layout, which
 * builds the response. Targets and summaries are looked up through the shared control manager by
 * their ID query value, where a leading "e" marks a summary. New targets are resolved to an
 * address, traced on the server, wrapped in a DialogSet and bound to the new collector.
 */
using CoreLib;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Utils;
using Seldevel.Controller;
using Seldevel.Model;
using Seldevel.Settings;

namespace WebInterface
{
    [Route("cmd")]
    class SolutionTreePluginContext : Controller
    {
        /// <summary>
        /// Services received through the constructor: the control manager holds targets, summaries
        /// and the server, and every action here renders its result through the page layout.
        /// </summary>
        private readonly ControlManagerPluginContext controlManager;
        private readonly PageLayoutPluginContext pageLayout;

        public SolutionTreePluginContext(ControlManagerPluginContext controlManager, PageLayoutPluginContext pageLayout)
        {
            this.controlManager = controlManager;
            this.pageLayout = pageLayout;
        }

        /// <summary>
        /// Chooses what to show from the ID. An empty ID yields a page with neither a target nor a
        /// summary. An ID such as "e12" is passed whole to GetSummary, and any other non-empty ID,
        /// such as "7", is passed to GetTarget.
        /// </summary>
        [Route(""), HttpGet]
        public IActionResult Get([FromQuery(Name = "ID")] string id)
        {
            DialogSet targetCollector = null;
            DeploymentEventArgs summary = null;

            if (!String.IsNullOrEmpty(id))
            {
                if (id.StartsWith("e"))
                {
                    summary = controlManager.GetSummary(id);
                }
                else
                {
                    targetCollector = controlManager.GetTarget(id);
                }
            }

            return pageLayout.CreateResult(targetCollector, summary, base.Request);
        }

        /// <summary>
        /// Creates a summary named name on the server and, when addhost is given, adds that host to
        /// it. The addhost value is used both to find the target set and to find the host within
        /// it.
        /// </summary>
        [Route("newsummary"), HttpGet]
        public IActionResult NewSummary([FromQuery(Name = "name")] string name, [FromQuery(Name = "addhost")] string addHostId)
        {
            IHost addHost = null;
            DialogSet addCollector = null;

            if (!String.IsNullOrEmpty(addHostId))
            {
                addCollector = controlManager.GetTarget(addHostId);
                addHost = controlManager.GetHost(addCollector, addHostId);
            }

            ISummary newSummary = controlManager.Server.CreateNewSummary(name);
            if (addHost != null)
            {
                newSummary.AddHost(addCollector.CollectorID, addHost.HostID);
            }

            // The summary is fetched back as "e" plus its UniqueID, the same prefix Get uses; for
            // example, UniqueID 5 becomes "e5".
            return pageLayout.CreateResult(null, controlManager.GetSummary("e" + newSummary.UniqueID), base.Request);
        }

        [Route("newtarget"), HttpGet]
        public IActionResult NewTarget([FromQuery(Name = "target")] string targetName)
        {
            // The target text is parsed first. If it holds no literal address, the name is looked
            // up with the server's DNS resolver, and a name that cannot be resolved ends the
            // request with an exception.
            DirectoryQueue target = DirectoryQueue.BuildFunction(targetName, false);
            IPAddress ip = target.IPAddress;
            if (ip == null)
            {
                ip = DatabaseContext.EditComponent(controlManager.Server.DnsResolver, target);

                if (ip == null)
                {
                    throw new Exception(String.Format("Could not resolve target \"{0}\"", targetName));
                }
            }

            // CreateNewTrace returns the new trace's ID, which is the key used on the next line to
            // fetch its collector.
            string targetID = controlManager.Server.CreateNewTrace(
                target.EditComponent, ip, target.Hostname, null, TimeSpan.Zero, null, true);
            ICollector collector = controlManager.Server.GetCollectorByID(targetID);
            // Built from default display and general settings and a DialogToken whose callback
            // runs each action at once, ignoring the delay argument.
            DialogSet targetCollector = new DialogSet(controlManager.Server, controlManager.Connection.LicenseService,
                DisplaySettings.GetDefaults(), GeneralSettings.GetDefaults(), controlManager.TargetColDefs.EditComponent(),
                new DialogToken((action, delay) => action()));

            // Binds the new set to the collector. Here the set goes only into the page result,
            // while ResetTrace also stores its rebuilt set in controlManager.targets.
            targetCollector.EnableMenuItem(collector, true);

            return pageLayout.CreateResult(targetCollector, null, base.Request);
        }

        /// <summary>
        /// Asynchronous variant that starts the trace on the sentinel identified by hubSentinelId,
        /// using the given configuration, instead of through CreateNewTrace.
        /// </summary>
        [Route("newtargetwithagent"), HttpGet]
        public async Task<IActionResult> NewTargetWithAgent(
            [FromQuery(Name = "ConfigurationID")] string configurationId,
            [FromQuery(Name = "Interval")] double? interval,
            [FromQuery(Name = "Target")] string targetName,
            [FromQuery(Name = "hubSentinelID")] long hubSentinelId)
        {
            DirectoryQueue target = DirectoryQueue.BuildFunction(targetName, false);
            // The awaited lookup result is only checked for null; the sentinel receives
            // target.EditComponent rather than a resolved address.
            if (target.IPAddress == null)
            {
                if (await DatabaseContext.OrderAssembly(controlManager.Server.DnsResolver, target) == null)
                {
                    throw new Exception(String.Format("Could not resolve target \"{0}\"", targetName));
                }
            }

            string targetID = String.Empty;
            // Interval is in seconds: Interval=30 gives a 30-second TimeSpan, while a request with
            // no Interval falls back to the server's DefaultTraceInterval.
            if (interval.HasValue)
            {
                targetID = await controlManager.Server.CreateNewTraceOnSentinel(
                    target.EditComponent, configurationId, TimeSpan.FromSeconds(interval.Value), hubSentinelId, false);
            }
            else
            {
                targetID = await controlManager.Server.CreateNewTraceOnSentinel(
                    target.EditComponent, configurationId, controlManager.Server.DefaultTraceInterval, hubSentinelId, false);
            }
            ICollector collector = controlManager.Server.GetCollectorByID(targetID);
            DialogSet targetCollector = new DialogSet(controlManager.Server, controlManager.Connection.LicenseService,
                DisplaySettings.GetDefaults(), GeneralSettings.GetDefaults(), controlManager.TargetColDefs.EditComponent(),
                new DialogToken((action, delay) => action()));

            targetCollector.EnableMenuItem(collector, true);

            return pageLayout.CreateResult(targetCollector, null, base.Request);
        }

        /// <summary>
        /// Adds a host to an existing summary. The host value finds both its target set and the
        /// host, and the ID value is passed unchanged to GetSummary.
        /// </summary>
        [Route("addhost"), HttpGet]
        public async Task<IActionResult> AddHost([FromQuery(Name = "host")] string hostId, [FromQuery(Name = "ID")] string summaryId)
        {
            IHost addHost = null;
            DialogSet addCollector = null;

            if (!String.IsNullOrEmpty(hostId))
            {
                addCollector = controlManager.GetTarget(hostId);
                addHost = controlManager.GetHost(addCollector, hostId);
            }

            DeploymentEventArgs updatedSummary = controlManager.GetSummary(summaryId);

            if (addHost != null)
            {
                // RegisterSelection is awaited and may return null; only a non-null result is
                // handed to CheckManager on the same summary.
                ActionManager addComplete = await updatedSummary.RegisterSelection(addCollector.CollectorID, addHost.HostID);

                if (addComplete != null)
                {
                    updatedSummary.CheckManager(addComplete);
                }
            }

            return pageLayout.CreateResult(null, updatedSummary, base.Request);
        }

        /// <summary>
        /// Removal counterpart of AddHost, done synchronously: CopyReference yields a result that,
        /// when non-null, is passed to IncreaseMethod.
        /// </summary>
        [Route("removefromsummary"), HttpGet]
        public IActionResult RemoveFromSummary([FromQuery(Name = "host")] string hostId, [FromQuery(Name = "ID")] string summaryId)
        {
            IHost removeHost = null;
            DialogSet removeCollector = null;

            if (!String.IsNullOrEmpty(hostId))
            {
                removeCollector = controlManager.GetTarget(hostId);
                removeHost = controlManager.GetHost(removeCollector, hostId);
            }

            DeploymentEventArgs updatedSummary = controlManager.GetSummary(summaryId);

            if (removeHost != null)
            {
                ActionManager removeComplete = updatedSummary.CopyReference(removeCollector.CollectorID, removeHost.HostID);

                if (removeComplete != null)
                {
                    updatedSummary.IncreaseMethod(removeComplete);
                }
            }

            return pageLayout.CreateResult(null, updatedSummary, base.Request);
        }

        /// <summary>
        /// Sets Name on the summary found by ID, then renders that summary.
        /// </summary>
        [Route("renamesummary"), HttpGet]
        public IActionResult RenameSummary([FromQuery(Name = "name")] string name, [FromQuery(Name = "ID")] string summaryId)
        {
            DeploymentEventArgs updatedSummary = controlManager.GetSummary(summaryId);
            updatedSummary.Name = name;

            return pageLayout.CreateResult(null, updatedSummary, base.Request);
        }

        /// <summary>
        /// Deletes the summary from the server by its UniqueID when the lookup finds one. Either
        /// way, the page is rendered with neither a target nor a summary selected.
        /// </summary>
        [Route("closesummary"), HttpGet]
        public IActionResult CloseSummary([FromQuery(Name = "ID")] string summaryId)
        {
            DeploymentEventArgs deleteSummary = controlManager.GetSummary(summaryId);

            if (deleteSummary != null)
            {
                controlManager.Server.DeleteSummary(deleteSummary.UniqueID);
            }

            return pageLayout.CreateResult(null, null, base.Request);
        }

        /// <summary>
        /// With a non-empty ID, calls SelectStore on that target set and renders it; with an empty
        /// ID, the page is rendered with no target.
        /// </summary>
        [Route("stoptrace"), HttpGet]
        public IActionResult StopTrace([FromQuery(Name = "ID")] string id)
        {
            DialogSet pausedCollector = null;
            if (!String.IsNullOrEmpty(id))
            {
                pausedCollector = controlManager.GetTarget(id);
                pausedCollector.SelectStore();
            }

            return pageLayout.CreateResult(pausedCollector, null, base.Request);
        }

        /// <summary>
        /// Counterpart of StopTrace that calls Exit on the target set instead of SelectStore.
        /// </summary>
        [Route("resumetrace"), HttpGet]
        public IActionResult ResumeTrace([FromQuery(Name = "ID")] string id)
        {
            DialogSet resumedCollector = null;
            if (!String.IsNullOrEmpty(id))
            {
                resumedCollector = controlManager.GetTarget(id);
                resumedCollector.Exit();
            }

            return pageLayout.CreateResult(resumedCollector, null, base.Request);
        }

        /// <summary>
        /// Replaces a target's trace with a fresh one built from the same original target text,
        /// keeping the control manager's target list in step.
        /// </summary>
        [Route("resettrace"), HttpGet]
        public IActionResult ResetTrace([FromQuery(Name = "ID")] string id)
        {
            DialogSet currentCollector = null;
            if (!String.IsNullOrEmpty(id))
            {
                currentCollector = controlManager.GetTarget(id);

                // OriginalTarget is read before the old set is removed and hidden, because the new
                // trace is rebuilt from it.
                string target = currentCollector.OriginalTarget;
                controlManager.targets.Remove(currentCollector.CollectorID);
                // The old set is dropped from controlManager.targets under its CollectorID and
                // hidden. If the address lookup below throws, it stays removed.
                currentCollector.HideImage(true);

                DirectoryQueue specifiedTarget = DirectoryQueue.BuildFunction(target, false);
                IPAddress ip = specifiedTarget.IPAddress;
                if (ip == null)
                {
                    ip = DatabaseContext.EditComponent(controlManager.Server.DnsResolver, specifiedTarget);

                    if (ip == null)
                    {
                        throw new Exception("Could not resolve target \"" + target + "\"");
                    }
                }

                string targetID = controlManager.Server.CreateNewTrace(specifiedTarget.EditComponent,
                    ip, specifiedTarget.Hostname, null, TimeSpan.Zero, null, true);

                ICollector collector = controlManager.Server.GetCollectorByID(targetID);
                currentCollector = new DialogSet(controlManager.Server, controlManager.Connection.LicenseService,
                    DisplaySettings.GetDefaults(), GeneralSettings.GetDefaults(), controlManager.TargetColDefs.EditComponent(),
                    new DialogToken((action, delay) => action()));

                currentCollector.EnableMenuItem(collector, true);

                // The new set is registered under the new collector's ID, so the page after a
                // reset refers to a different ID than the one requested.
                controlManager.targets.Add(currentCollector.CollectorID, currentCollector);
                return pageLayout.CreateResult(currentCollector, null, base.Request);
            }

            return pageLayout.CreateResult(currentCollector, null, base.Request);
        }

        /// <summary>
        /// Removes the target set from the control manager's list and hides it, then renders a page
        /// with nothing selected. An empty ID only renders that page.
        /// </summary>
        [Route("close"), HttpGet]
        public IActionResult Close([FromQuery(Name = "ID")] string id)
        {
            DialogSet removeCollector = null;

            if (!String.IsNullOrEmpty(id))
            {
                removeCollector = controlManager.GetTarget(id);

                controlManager.targets.Remove(removeCollector.CollectorID);
                removeCollector.HideImage(true);
            }

            return pageLayout.CreateResult(null, null, base.Request);
        }
    }
}
