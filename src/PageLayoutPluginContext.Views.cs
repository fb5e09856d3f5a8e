using CoreLib;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;
using Seldevel.Model;

namespace WebInterface
{
    partial class PageLayoutPluginContext
    {
        /// <summary>
        /// Caches the given views that the ControlManager does not hold yet, so that later requests
        /// and settings changes reach the view that newtarget or newtargetwithagent made.
        /// </summary>
        void CacheViews(DialogSet dialogSet, DeploymentEventArgs summary, HttpRequest request)
        {
            lock (controlManager.Server)
            {
                if (dialogSet != null && !controlManager.targets.ContainsKey(dialogSet.CollectorID))
                {
                    controlManager.targets.Add(dialogSet.CollectorID, dialogSet);
                }

                if (summary != null && !controlManager.summaries.ContainsKey(summary.UniqueID))
                {
                    controlManager.summaries.Add(summary.UniqueID, summary);
                }
            }
        }

        /// <summary>
        /// The summary view's ID, as the requests take it, and its name.
        /// </summary>
        JToken SummaryView(DeploymentEventArgs summary)
        {
            return View("e" + summary.UniqueID, summary.Name);
        }

        /// <summary>
        /// The target view's ID and name.
        /// </summary>
        JToken TargetView(DialogSet dialogSet)
        {
            return View(dialogSet.CollectorID, dialogSet.TargetHost.PreferredName);
        }

        /// <summary>
        /// The hosts of the summary view, else of the target view, each as its host path and name.
        /// </summary>
        JToken HostsView(DialogSet dialogSet, DeploymentEventArgs summary)
        {
            JArray hosts = new JArray();

            if (summary != null)
            {
                foreach (IHost host in summary.Hosts)
                {
                    hosts.Add(HostView(host));
                }
            }
            else if (dialogSet != null)
            {
                IHost host;
                for (int i = 0; (host = dialogSet.BatchBuildProject(i)) != null; i++)
                {
                    hosts.Add(HostView(host));
                }
            }

            return hosts;
        }

        JToken HostView(IHost host)
        {
            return View(host.CollectorID + MenuItemFactoryPluginContext.UpdateRegistry(448) + host.HostID.ToString(), host.PreferredName);
        }

        JObject View(string id, string name)
        {
            JObject view = new JObject();
            view[MenuItemFactoryPluginContext.UpdateRegistry(652)] = id;
            view[MenuItemFactoryPluginContext.UpdateRegistry(585)] = name;
            return view;
        }
    }
}
