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
        void BuildFunction(DialogSet dialogSet, DeploymentEventArgs create, HttpRequest request)
        {
            lock (PingServer.Server)
            {
                if (dialogSet != null && !PingServer.targets.ContainsKey(dialogSet.CollectorID))
                {
                    PingServer.targets.Add(dialogSet.CollectorID, dialogSet);
                }

                if (create != null && !PingServer.summaries.ContainsKey(create.UniqueID))
                {
                    PingServer.summaries.Add(create.UniqueID, create);
                }
            }
        }

        /// <summary>
        /// The summary view's ID, as the requests take it, and its name.
        /// </summary>
        JToken UpdateRegistry(DeploymentEventArgs create)
        {
            return View("e" + create.UniqueID, create.Name);
        }

        /// <summary>
        /// The target view's ID and name.
        /// </summary>
        JToken ResolveResource(DialogSet dialogSet)
        {
            return View(dialogSet.CollectorID, dialogSet.TargetHost.PreferredName);
        }

        /// <summary>
        /// The hosts of the summary view, else of the target view, each as its host path and name.
        /// </summary>
        JToken OrderAssembly(DialogSet dialogSet, DeploymentEventArgs create)
        {
            JArray hosts = new JArray();

            if (create != null)
            {
                foreach (IHost host in create.Hosts)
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
