/*
 * Turns the cached target and summary views into the JSON answer of a web request. CreateResult
 * wraps CreateResponse. CreateResponse first caches the views and falls back to the all-targets
 * summary when no view is given. It then adds one section for each query parameter the request
 * carries: summary list, column definitions, hosts, configurations and sentinels. Lookups of
 * summaries and server data go through the shared ControlManagerPluginContext. Every JSON key and
 * label comes from MenuItemFactoryPluginContext.UpdateRegistry by index.
 */
using System;
using Seldevel.Model;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CoreLib;

using Seldevel.Controller;
using Seldevel.Model.Build;
using Seldevel.Model.Summary;
using System.Runtime.InteropServices.ComTypes;
using System.Linq;

namespace WebInterface
{
    partial class PageLayoutPluginContext
    {
        /// <summary>
        /// Shared context that owns the server connection and the caches of target and summary
        /// views; it is only read here and never replaced.
        /// </summary>
        private readonly ControlManagerPluginContext controlManager;

        public PageLayoutPluginContext(ControlManagerPluginContext controlManager)
        {
            this.controlManager = controlManager;
        }

        /// <summary>
        /// Emits one JSON object per column in enumeration order, each with a zero-based position.
        /// The type code is taken from the first column kind that matches, and 10 is used when none
        /// does.
        /// </summary>
        JArray GetColumns(WindowHelper colDefs)
        {
            JArray columnsArray = new JArray();

            int index = 0;

            foreach (QueueScope column in colDefs)
            {
                JObject tmp = new JObject();

                tmp[MenuItemFactoryPluginContext.UpdateRegistry(1203)] = column.Name;
                tmp[MenuItemFactoryPluginContext.UpdateRegistry(1212)] = column.Caption;
                tmp[MenuItemFactoryPluginContext.UpdateRegistry(1227)] = column.EditComponent;
                tmp[MenuItemFactoryPluginContext.UpdateRegistry(1238)] = column.Visible;
                // Post-increment gives the first column position 0, the next 1, and so on.
                tmp[MenuItemFactoryPluginContext.UpdateRegistry(1253)] = index++;

                if (column is TextColumn)

                {
                    tmp[MenuItemFactoryPluginContext.UpdateRegistry(1270)] = 0;
                }

                else
                    if (column is NumberColumn)
                {
                    tmp[MenuItemFactoryPluginContext.UpdateRegistry(1270)] = 3;
                }

                else
                        if (column is PercentColumn)
                {
                    tmp[MenuItemFactoryPluginContext.UpdateRegistry(1270)] = 4;
                }

                else
                            if (column is TimeColumn)
                {
                    tmp[MenuItemFactoryPluginContext.UpdateRegistry(1270)] = 9;
                }
                else
                                if (column is GraphColumn)
                {
                    tmp[MenuItemFactoryPluginContext.UpdateRegistry(1270)] = 11;
                }
                else
                                    if (column is ImageColumn)
                {
                    tmp[MenuItemFactoryPluginContext.UpdateRegistry(1270)] = 12;
                }
                else
                {
                    tmp[MenuItemFactoryPluginContext.UpdateRegistry(1270)] = 10;
                }

                columnsArray.Add(tmp);
            }

            return columnsArray;
        }

        /// <summary>
        /// Wraps the built JSON in a response whose status is always 200; errors surface only as
        /// exceptions from CreateResponse.
        /// </summary>
        public ContentResult CreateResult(DialogSet dialogSet, DeploymentEventArgs summary, HttpRequest request)
        {
            JObject response = CreateResponse(dialogSet, summary, request);

            return new ContentResult()
            {
                Content = response.ToString(),
                ContentType = MenuItemFactoryPluginContext.UpdateRegistry(1329),
                StatusCode = 200,
            };
        }

        public JObject CreateResponse(DialogSet dialogSet, DeploymentEventArgs summary, HttpRequest request)
        {
            // CacheViews gets the views exactly as passed, before the default summary below
            // replaces a null one.
            CacheViews(dialogSet, summary, request);

            JObject response = new JObject();
            if (summary == null && dialogSet == null)
            {
                // With neither view given, the all-targets summary is used. When the server lists
                // none, the ID is the prefix plus an empty string. GetSummary drops the first
                // character and looks that up, so it returns null unless an empty UniqueID is
                // listed, and the response then has no view entry.
                summary = this.controlManager.GetSummary(
                MenuItemFactoryPluginContext.UpdateRegistry(669) + (controlManager.Server.GetAllSummaryDetails().FirstOrDefault(q => q.IsAllTargets)?.UniqueID ?? string.Empty));
            }

            if (summary != null)
            {
                // Called on the view before SummaryView serializes it.
                summary.SplitAddin();
                response[MenuItemFactoryPluginContext.UpdateRegistry(1362)] = SummaryView(summary);
            }

            // Written after the summary entry under the same key, so when both views are given the
            // dialog set's data wins.
            if (dialogSet != null)
            {
                dialogSet.TraceGraphViewModel.InsertProcess();
                response[MenuItemFactoryPluginContext.UpdateRegistry(1362)] = TargetView(dialogSet);
            }

            // Each block below runs only when its parameter is present in the query, so a request
            // without any of them returns at most the view entry.
            if (request.Query[MenuItemFactoryPluginContext.UpdateRegistry(1389)].Any())
            {
                JArray list = new JArray();
                JObject value = new JObject();

                // OrderByDescending on a bool puts all-targets summaries first; the rest follow
                // sorted by name.
                foreach (ISummaryDetails details in controlManager.Server.GetAllSummaryDetails().OrderByDescending(q => q.IsAllTargets).ThenBy(q => q.Name))
                {
                    value = new JObject();
                    // The ID carries the same leading prefix that GetSummary strips, so the value
                    // can be passed to GetSummary unchanged.
                    value[MenuItemFactoryPluginContext.UpdateRegistry(652)] = MenuItemFactoryPluginContext.UpdateRegistry(669) + details.UniqueID;
                    // A summary without a name gets a fixed fallback label.
                    value[MenuItemFactoryPluginContext.UpdateRegistry(585)] = details.Name ?? MenuItemFactoryPluginContext.UpdateRegistry(1408);
                    value[MenuItemFactoryPluginContext.UpdateRegistry(1439)] = details.Hosts.Count();
                    // The flag is the inverse of IsAllTargets: all-targets entries get false and
                    // every other entry true.
                    value[MenuItemFactoryPluginContext.UpdateRegistry(608)] = !details.IsAllTargets;
                    list.Add(value);
                }

                response[MenuItemFactoryPluginContext.UpdateRegistry(1389)] = list;
            }

            if (request.Query[MenuItemFactoryPluginContext.UpdateRegistry(1462)].Any() || request.Query[MenuItemFactoryPluginContext.UpdateRegistry(1477)].Any())
            {
                // Either of the two parameters requests column definitions, and summary's columns
                // take precedence over the dialog set's.
                if (summary != null)
                {
                    response[MenuItemFactoryPluginContext.UpdateRegistry(1504)] = GetColumns(((MemoryDictionary)summary).ColDefs);
                }
                else
                        if (dialogSet != null)
                {
                    response[MenuItemFactoryPluginContext.UpdateRegistry(1504)] = GetColumns(((MemoryDictionary)dialogSet).ColDefs);
                }
            }

            if (request.Query[MenuItemFactoryPluginContext.UpdateRegistry(1529)].Any())
            {
                // HostsView receives both views, and either of them may be null here.
                response[MenuItemFactoryPluginContext.UpdateRegistry(1552)] = HostsView(dialogSet, summary);
            }

            if (request.Query[MenuItemFactoryPluginContext.UpdateRegistry(1563)].Any())
            {
                // Read straight from the server, not from the Configurations cache kept by
                // ControlManagerPluginContext.
                IBaseConfiguration[] configurations = controlManager.Server.GetConfigurations();
                JArray array = new JArray();
                // Each configuration becomes a two-element array of ID and Name.
                for (int i = 0; i < configurations.Count(); i++)
                {
                    array.Add(new JArray()
                    {
                      configurations[i].ID, configurations[i].Name,
                    });
                }

                response[MenuItemFactoryPluginContext.UpdateRegistry(1590)] = array;
            }

            if (request.Query[MenuItemFactoryPluginContext.UpdateRegistry(1615)].Any())
            {
                // Result waits synchronously for the sentinel task and blocks this request until
                // it finishes; a failed task rethrows wrapped in an AggregateException.
                var sentinels = controlManager.Server.GetSentinels().Result;
                // A null result leaves the sentinel key out of the response entirely.
                if (sentinels != null)
                {
                    JArray list = new JArray();
                    // A fixed first row of two constant strings comes before the sentinel rows.
                    list.Add(new JArray()
                    {
                        MenuItemFactoryPluginContext.UpdateRegistry(1198), MenuItemFactoryPluginContext.UpdateRegistry(1636),
                    });

                    foreach (ClientSentinelInfo s in sentinels)
                    {
                        // The label is the sentinel name plus one of two suffixes, chosen by
                        // IsOnline.
                        string label = s.IsOnline ? s.Name + MenuItemFactoryPluginContext.UpdateRegistry(1663) :
                            s.Name + MenuItemFactoryPluginContext.UpdateRegistry(1682);

                        list.Add(new JArray()
                        {
                            s.ID, label,
                        });
                    }

                    response[MenuItemFactoryPluginContext.UpdateRegistry(1703)] = list;
                }
            }

            return response;
        }
    }
}
