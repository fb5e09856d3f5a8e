/*
 * Serves an HTTP GET that renders one target set's data into an in-memory PNG stream and returns
 * it as a file download named after the target host's preferred name.
 */
using CoreLib;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.NetworkInformation;

namespace WebInterface
{
    [Route("getsampledata")]
    class AssemblyListPluginContext : Controller
    {
        private ControlManagerPluginContext controlManager;

        public AssemblyListPluginContext(ControlManagerPluginContext controlManager)
        {
            this.controlManager = controlManager;
        }

        [Route(""), HttpGet]
        public IActionResult GetSampleData([FromQuery(Name = "ID")] string id)
        {
            DialogSet targetCollector = controlManager.GetTarget(id);

            lock (targetCollector)
            {
                MemoryStream ms = new MemoryStream();

                // The render is waited on synchronously because C# does not allow an await inside
                // a lock block.
                targetCollector.CheckOutline(ms, -1, DateTime.MinValue, DateTime.MinValue).Wait();

                // Rewinds the stream after writing, so the file result reads from the start
                // instead of from the end.
                ms.Position = 0;

                return File(ms, "image/png", targetCollector.TargetHost.PreferredName + ".png");
            }
        }
    }
}
